using System.Globalization;

namespace TormeVan.Maui.Utils.Converters;

/// <summary>
/// A form's title word: "Edit" in edit mode, "Add" for a new object.
/// </summary>
public class AddEditTitleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? "Edit" : "Add";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
