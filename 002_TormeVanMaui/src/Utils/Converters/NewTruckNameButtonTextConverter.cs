using System.Globalization;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// The name button's text: the truck's name, or a prompt while it has none.
/// </summary>
public class NewTruckNameButtonTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrWhiteSpace(value as string) ? "Enter Truck Name" : value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
