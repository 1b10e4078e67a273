using System.Globalization;
using TormeVan.Common;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// A temperature kept in °C, shown in the selected temperature unit with its name.
/// </summary>
public class TemperatureConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => UnitManager.ConvertToSelectedTemperatureString(System.Convert.ToDouble(value ?? 0.0));

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
