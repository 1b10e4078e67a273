/*
 * Maps a boolean to a grid column span: true spans 1, false spans the integer passed as the
 * converter parameter.
 */
using System;

namespace TormeVan.Maui.Utils.Converters
{
    using System;
    using System.Globalization;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Controls;

    internal class BooleanToColumnSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            int result = 1;

            // If the parameter does not parse, TryParse leaves result at 0. For example, false
            // with "2" gives 2.
            if (!(bool)value)
            {
                int.TryParse(parameter.ToString(), out result);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
