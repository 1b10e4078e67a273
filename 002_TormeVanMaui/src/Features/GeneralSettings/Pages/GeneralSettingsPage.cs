namespace TormeVan.Maui.Features.GeneralSettings.Pages;

using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;
using MR.Gestures;
using MR.Gestures.Maui;

public partial class GeneralSettingsPage : BasePage
{
    /// <summary>
    /// The view model comes from the caller; the base page receives it with the "General" title.
    /// </summary>
    public GeneralSettingsPage(GeneralSettingsPageViewModel vm)
        : base(vm, "General")
    {
        InitializeComponent();
        // Set after InitializeComponent so the bindings declared in the markup resolve against the
        // view model.
        BindingContext = vm;

    }

}
