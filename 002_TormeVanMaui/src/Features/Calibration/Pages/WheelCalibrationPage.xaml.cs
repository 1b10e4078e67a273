/*
 * Code-behind for the wheel calibration page: it takes its view model in the constructor, passes
 * it and the page title to BasePage, and binds the view to it.
 */
using TormeVan.Common;
using Microsoft.Maui.Controls.Xaml;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WheelCalibrationPage : BasePage
    {
        public WheelCalibrationPage(WheelCalibrationPageViewModel vm) : base(vm, "Wheel Calibration")
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
