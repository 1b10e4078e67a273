using System.Globalization;
using TormeVan.Common;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// A pending operation's result as its icon: none yet (queued) a clock, success a tick, any failure a cross.
/// </summary>
public class OperationResultIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        PendingOperationResult.NONE or null => FontAwesomeIcons.Clock,
        PendingOperationResult.SUCCESS => FAIcons.FACheckCircle,
        _ => FAIcons.FATimesCircle
    };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// A pending operation's result as the icon's colour: queued grey, success green, any failure red.
/// </summary>
public class OperationResultColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        PendingOperationResult.NONE or null => Colors.Gray,
        PendingOperationResult.SUCCESS => Colors.Green,
        _ => Colors.Red
    };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// True when the result is a failure, so the row shows its error text.
/// </summary>
public class OperationResultShowError : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is PendingOperationResult result && result != PendingOperationResult.NONE && result != PendingOperationResult.SUCCESS;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// An operation flagged for delete shows red, the others black.
/// </summary>
public class BooleanToFlagForDeleteColourConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? Colors.Red : Colors.Black;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
