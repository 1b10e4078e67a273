/*
 * Formats an area value for display with three decimals and the selected unit's name. The unit
 * comes from an IUnitSettings resolved once in the constructor, and ConvertBack hands the value
 * back unchanged.
 */
using TormeVan.Common;
using TormeVan.Common.Enums;
using Velmezo.SyvofenApp.Maui.Utils.Services;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace TormeVan.Maui.Utils.Converters
{
    public class AreaConverter : IValueConverter
    {
        private IUnitSettings UnitSettings { get; }

        public AreaConverter()
        {
            UnitSettings = ServiceHelper.GetService<IUnitSettings>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For any unit other than hectares the raw value is shown unconverted. For hectares it
            // first goes through UnitManager.ConvertAcToHa. The pattern turns 1234.5 into
            // "1,234.500" before the unit name is appended.
            if (UnitSettings.AreaUnit != AreaUnit.ha)
            {
                return string.Format("{0:#,##0.000}", (double)value) + " " + EnumHelper.ToString(UnitSettings.AreaUnit, true);
            }

            var acresToHectares = UnitManager.ConvertAcToHa((double)value);

            return string.Format("{0:#,##0.000}", acresToHectares) + " " + EnumHelper.ToString(UnitSettings.AreaUnit, true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
