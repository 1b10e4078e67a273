/*
 * Maps a FaultLevel to a fill color: orange for Minor, red for Critical, green for Ok and gray
 * otherwise. ConvertBack returns the value unchanged.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TormeVan.Core.DataModels.Faults;
using System.Globalization;

namespace TormeVan.Maui.Utils.Converters
{
    internal class FaultLevelColorConverter : IValueConverter
    {
        /// <summary>
        /// Same level-to-color order as FaultLevelBorderColorConverter, in lighter shades. The
        /// static fields are shared by every converter instance.
        /// </summary>
        static Color colorMinor = Colors.Orange;
        static Color colorCritical = Colors.Red;
        static Color colorOk = Colors.Green;
        static Color colorUnknown = Colors.Gray;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((FaultLevel)value)
            {
                case FaultLevel.Minor:
                    return colorMinor;
                case FaultLevel.Critical:
                    return colorCritical;
                case FaultLevel.Ok:
                    return colorOk;
                default:
                    return colorUnknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
