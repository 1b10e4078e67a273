/*
 * Converts a density value to the selected unit through UnitManager. It formats the result with
 * one decimal and the unit name taken from UnitSettings.Current, and ConvertBack returns the value
 * unchanged.
 */
using TormeVan.Common;
using TormeVan.Common.Enums;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace TormeVan.Maui.Utils.Converters
{
    class DensityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return $"{UnitManager.ConvertToSelectedDensity((double)value):N1} {EnumHelper.ToString(UnitSettings.Current.DensityUnit, true)}";
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
