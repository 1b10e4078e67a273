using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

[XamlFilePath("Features/Diagnostics/Pages/ParameterReadingDiagnosticsPage.xaml")]
public partial class ParameterReadingDiagnosticsPage : BasePage
{ }
