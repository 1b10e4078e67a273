using System.Globalization;
using TormeVan.Common;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// Bushels to kilograms (and back, for the gauges' two-way capacity), through the density given as parameter (pounds per bushel) or the default crop density.
/// </summary>
public class BuToKgConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        UnitSettings.Current.WeightConverter.ConvertBushelsToKg(System.Convert.ToDouble(value ?? 0.0), parameter is double density ? density : EConstants.CROP_DEFAULT_DENSITY);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        UnitSettings.Current.WeightConverter.ConvertKgToBushels(System.Convert.ToDouble(value ?? 0.0), parameter is double density ? density : EConstants.CROP_DEFAULT_DENSITY);
}
