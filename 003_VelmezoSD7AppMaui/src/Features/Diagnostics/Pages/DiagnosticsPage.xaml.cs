using Velmezo.SD7.App.Maui.Features.Diagnostics.ViewModels;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;

public partial class DiagnosticsPage : BasePage
{
    /// <summary>
    /// The view model arrives through the constructor, so the page must be created by the DI
    /// container.
    /// </summary>
    public DiagnosticsPage(DiagnosticsPageViewModel vm)
    {
        InitializeComponent();
        ApplyCodeBindings();
        // Set after InitializeComponent so XAML bindings resolve against the view model.
        BindingContext = vm;
    }

    /// <summary>
    /// Binds the controls that the code rather than the XAML binds; the named controls exist once
    /// InitializeComponent has returned.
    /// </summary>
    private void ApplyCodeBindings()
    {
        ApplyDownPressureBindings();
        ApplyTineBindings();
        ApplyWingAndLatchBindings();
        TineAndPitchSection.Content = BuildTineAndPitchSection();
    }
}
