using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageIos: BasePage
{
    /// <summary>
    /// Page is tied to its general-settings view model and titled "General".
    /// </summary>
    public GeneralSettingsPageIos(GeneralSettingsPageViewModel vm): base(vm, "General")
    {
        InitializeComponent();

        // Binding context is set after InitializeComponent so XAML bindings resolve against this
        // view model.
        BindingContext = vm;
    }
}
