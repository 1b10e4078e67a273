using TormeVan.Common;
using TormeVan.Common.Enums;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace TormeVan.Maui.Utils.Converters
{
    public class EnumMoistureIdConverter : IValueConverter
    {
        /// <summary>
        /// Works for any enum value, not only MoistureId, and returns null for a number with no
        /// defined name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert the enum value to a string using Enum.GetName
            return Enum.GetName(value.GetType(), value);
        }

        /// <summary>
        /// Parsing is case-sensitive and throws on a string that is not a MoistureId name.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert the string back to the enum value using Enum.Parse
            return (MoistureId)Enum.Parse(typeof(MoistureId), (string)value);
        }
    }
}
