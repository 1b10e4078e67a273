/*
 * Converts a text-changed event's new text into the binding's target type. Any other input, or
 * text that cannot be converted, yields 0, and converting back always returns 0.
 */
using System.Globalization;

namespace Velmezo.SD7.App.Maui.Features.Presets.Converters;

public class EventArgsToValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not TextChangedEventArgs args) return 0;
        
        try
        {
            // For example, the text "12" with an int target gives 12, while "abc" throws
            // FormatException and falls through to 0.
            return System.Convert.ChangeType(args.NewTextValue, targetType);
        }
        catch (Exception e) when (e is InvalidCastException or FormatException or OverflowException)
        {
            return 0;
        }

    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return 0;
    }
}
