namespace Velmezo.SD7.App.Maui.Features.Presets.Pages;

using Velmezo.SD7.App.Maui.Features.Presets.ViewModels;

public partial class PresetsFormPage : BasePage
{
    /// <summary>
    /// View model comes from the constructor, so the page must be resolved through dependency
    /// injection.
    /// </summary>
    public PresetsFormPage(PresetsFormPageViewModel vm)
    {
        InitializeComponent();
        BuildContent();
        // Set after InitializeComponent so XAML bindings resolve against this view model.
        BindingContext = vm;
    }
}
