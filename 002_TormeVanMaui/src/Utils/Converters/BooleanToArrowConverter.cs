using System.Globalization;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// An expander's arrow: up when open, down when closed.
/// </summary>
public class BooleanToArrowConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? "▲" : "▼";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
