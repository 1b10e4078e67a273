/*
 * Builds the bin transfers form page around the injected view model, which also serves as its
 * binding source.
 */
namespace TormeVan.Maui.Features.BinOperations.Pages {
    public partial class BinTransfersFormPage : global::TormeVan.Maui.Utils.Mvvm.BasePage {
        public BinTransfersFormPage(BinTransfersFormPageViewModel vm) : base(vm, "") {
            this.InitializeComponent();
            // Lets the XAML bindings resolve against the view model.
            this.BindingContext = vm;
        }
    }
}
