/*
 * Turns a fault Level into one of four fixed colours for a binding by picking the matching static
 * field in Convert. Conversion runs one way only, because ConvertBack throws.
 */
using System.Globalization;
using Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;
using Microsoft.Maui.Graphics;

namespace Velmezo.SD7.App.Maui;

internal class FaultLevelColorConverter : IValueConverter
{
    private static Color colorMinor = EColors.Orange;
    private static Color colorCritical= EColors.Red;
    private static Color colorOk = EColors.Green;
    private static Color colorUnknown = EColors.Gray;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {

        Color color;

        // Unboxing needs a Level: any other boxed type throws InvalidCastException, and null
        // throws NullReferenceException.
        switch((Level)value)
        {
            case Level.Minor:
                color = colorMinor; 
                break;

            case Level.Critical:
                color = colorCritical; 
                break;

            case Level.Ok:
                color = colorOk;
                break;

            case Level.Unknown:
            // Values outside the named cases, such as a cast integer with no matching member, also
            // get the unknown colour.
            default:
                color = colorUnknown;
                break;

        }
        return color;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
