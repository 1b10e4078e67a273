using System.Globalization;

namespace Velmezo.SD7.App.Maui.UI.Converters;

/// <summary>
/// Inverts a flag both ways.
/// </summary>
public class NotBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is not true;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is not true;
}

/// <summary>
/// Shows a manual down pressure percentage; below zero is the marker for "off" (below the scale).
/// </summary>
public class DownPressureDisplayConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is decimal percent && percent >= 0 ? $"{percent:0.0} %" : "Off";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Shows a preset's dashboard button: 1 to 4, any other number is no button.
/// </summary>
public class PresetButtonDisplayTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is int button && button is >= 1 and <= 4 ? button.ToString(culture) : "None";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
