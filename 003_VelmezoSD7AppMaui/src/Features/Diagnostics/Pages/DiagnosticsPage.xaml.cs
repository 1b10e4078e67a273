using Velmezo.SD7.App.Maui.Common.Pages;
using Velmezo.SD7.App.Maui.Common.Util;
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
        // Set after InitializeComponent so XAML bindings resolve against the view model.
        BindingContext = vm;
    }
}
