/*
 * Maps a FaultLevel to a border color: dark orange for Minor, dark red for Critical, dark green
 * for Ok and dark gray otherwise. ConvertBack returns the value unchanged.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TormeVan.Core.DataModels.Faults;
using System.Globalization;

namespace TormeVan.Maui.Utils.Converters
{
    internal class FaultLevelBorderColorConverter : IValueConverter
    {
        /// <summary>
        /// These are darker shades of the FaultLevelColorConverter palette. Being static, each
        /// Color is created once and shared by every instance.
        /// </summary>
        static Color colorMinor = Colors.DarkOrange;
        static Color colorCritical = Colors.DarkRed;
        static Color colorOk = Colors.DarkGreen;
        static Color colorUnknown = Colors.DarkGray;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed as FaultLevel, so the binding must supply that enum. Levels
            // other than the three named ones get the gray default.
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
