using System.Globalization;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// Inverts a flag both ways.
/// </summary>
public class NotBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is not true;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is not true;
}

/// <summary>
/// Dims a page while it loads: true gives half opacity, false full.
/// </summary>
public class BooleanToOpacityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? 0.5 : 1.0;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Green for true (connected), red for false.
/// </summary>
public class BooleanToColourConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? Colors.Green : Colors.Red;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// A percentage (0 to 100) as a progress bar's fraction (0 to 1).
/// </summary>
public class IntToPercentConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => System.Convert.ToDouble(value, culture) / 100.0;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// The program button shows until the reprogramming's first step has started.
/// </summary>
public class MasterStateShowProgramButtonConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ReprogrammingStepState.Init;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// A reprogramming step's icon: a check once it succeeded, a cross once it failed, none before.
/// </summary>
public class StateImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        ReprogrammingStepState.Success => "check_solid.png",
        ReprogrammingStepState.Fail => "xmark_solid.png",
        _ => null
    };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// True while a reprogramming step runs.
/// </summary>
public class StateRunningConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ReprogrammingStepState.Running;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// True for the pro harness, whose extra outputs the logging page shows.
/// </summary>
public class ProHarnessConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is HarnessLayout.HM_PRO;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// The connection flag as text: the parameter's first string when disconnected, its second when connected.
/// </summary>
public class ConnectionStatusToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        parameter is Tuple<string, string> texts ? (value is true ? texts.Item2 : texts.Item1) : value?.ToString();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// A master key (RKEY) as eight hex digits, so the app's key and the controller's can be compared.
/// </summary>
public class MasterKeyToHexConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is uint key ? $"0x{key:X8}" : value?.ToString();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
