using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Mvvm.DependencyInjection;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.PendingOperations.Pages;

public partial class PendingOperationsPage: BasePage
{
	public PendingOperationsPage(PendingOperationsPageViewModel vm) : base(vm)
        {
            // Builds the XAML-declared layout first, so named elements exist before bindings
            // resolve against the view model.
            InitializeComponent();

            // Binds the page to the injected view model.
            BindingContext = vm;
        }
}
