using System.Globalization;

namespace TormeVan.Maui.Features.Calibration.Pages;

/// <summary>
/// A load's weight as the current calibration factor gives it: weight, its own factor, the current factor
/// (as the adjustment scales it: weight * current / own). A load without a factor keeps its weight.
/// </summary>
public class PostCalibrationWeightConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var weight = System.Convert.ToDouble(values[0] ?? 0d);
        var factor = System.Convert.ToDouble(values[1] ?? 0d);
        return factor == 0 ? weight : weight * System.Convert.ToDouble(values[2] ?? 0d) / factor;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
