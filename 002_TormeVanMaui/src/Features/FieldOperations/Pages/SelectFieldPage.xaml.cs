using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.FieldOperations.Pages
{
    public partial class SelectFieldPage : BasePage
    {
        /// <summary>
        /// Page takes its view model by injection and passes the title to BasePage.
        /// </summary>
        public SelectFieldPage(SelectFieldPageViewModel vm) : base(vm, "Select Field")
        {
            InitializeComponent();

            // Binding context is set to the same view model after markup loads.
            BindingContext = vm;
        }
    }
}
