using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TruckFormPage : BasePage
{
    /// <summary>
    /// InitializeComponent builds the compiled XAML controls; skipping it leaves an empty page.
    /// </summary>
    public TruckFormPage() => InitializeComponent();
}
