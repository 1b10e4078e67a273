using System.Globalization;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Calibration.Pages;

/// <summary>
/// Shows a Merlin's online flag as text after its "Merlin n set" caption.
/// </summary>
public class MerlinOnlineTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? " Online" : " Offline";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Colours a Merlin's online flag: green when online, red when not.
/// </summary>
public class MerlinOnlineColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? EColors.MauiSuccessGreen : EColors.MauiFailRed;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
