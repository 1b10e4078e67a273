using System.Globalization;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// Shows a UTC time in the device's local time.
/// </summary>
public class DateTimeToLocalConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is DateTime dateTime ? dateTime.ToLocalTime().ToString(culture) : value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
