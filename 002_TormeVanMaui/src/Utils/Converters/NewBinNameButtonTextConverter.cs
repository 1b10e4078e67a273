using System.Globalization;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// The name button's text: the bin's name, or a prompt while it has none.
/// </summary>
public class NewBinNameButtonTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrWhiteSpace(value as string) ? "Enter Bin Name" : value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
