using System.Globalization;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// A speed kept in km/h, in the speed unit the user chose.
/// </summary>
public class SpeedUnitKmhToSelectedUnitConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => UnitManager.ConvertToSelectedSpeedUnit(System.Convert.ToDouble(value ?? 0.0));

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// The speed unit's short name (km/h, mph).
/// </summary>
public class SpeedUnitToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is SpeedUnit unit ? EnumHelper.ToString(unit, true) : string.Empty;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// The cart's travel direction from the wheel direction flag.
/// </summary>
public class TandemDirectionConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? "Forward" : "Reverse";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// The wheel direction filter's alpha (a fraction) as the product filter strength it was sent from (the strength's
/// number is the alpha times 1000).
/// </summary>
public class WheelDirectionSensitivityEmaAlphaToProductFilterStrengthEnumConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        EnumHelper.ToString((ProductFilterStrength)(int)Math.Round(System.Convert.ToDouble(value ?? 0.0) * 1000), true);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
