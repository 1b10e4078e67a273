/*
 * Code-behind for a XAML page that loads its markup and binds it to the injected view model.
 */
using Velmezo.SD7.App.Maui.Utils.DataModels;

namespace Velmezo.SD7.App.Maui.Features.Presets.Pages;

public partial class PresetsPage : BasePage
{
    /// <summary>
    /// Presets Page constructor
    /// </summary>
    public PresetsPage(PresetsPageViewModel vm)
    {
        InitializeComponent();
        // Bindings declared in the page's markup resolve against this view model.
        BindingContext = vm;
    }
}
