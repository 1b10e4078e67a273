using System.Globalization;
using TormeVan.Common;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// Kilograms to bushels, through the density given as parameter (pounds per bushel) or the default crop density.
/// </summary>
public class KgToBuConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        UnitSettings.Current.WeightConverter.ConvertKgToBushels(System.Convert.ToDouble(value ?? 0.0), parameter is double density ? density : EConstants.CROP_DEFAULT_DENSITY);

    /// <summary>The gauges bind their capacity both ways, so the bushels come back as kilograms.</summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        UnitSettings.Current.WeightConverter.ConvertBushelsToKg(System.Convert.ToDouble(value ?? 0.0), parameter is double density ? density : EConstants.CROP_DEFAULT_DENSITY);
}
