namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A picker drawn on its own background colour; with AutoSelect it selects the first item when the
/// items arrive and none is selected.
/// </summary>
public class FAPickerCaretDown : Picker
{
    public static readonly BindableProperty BgColorProperty = BindableProperty.Create(nameof(BgColor), typeof(Color), typeof(FAPickerCaretDown), Colors.Transparent, propertyChanged: (b, o, n) => ((FAPickerCaretDown)b).BackgroundColor = (Color)n);
    public static readonly BindableProperty AutoSelectProperty = BindableProperty.Create(nameof(AutoSelect), typeof(bool), typeof(FAPickerCaretDown), false);

    public Color BgColor { get => (Color)GetValue(BgColorProperty); set => SetValue(BgColorProperty, value); }
    public bool AutoSelect { get => (bool)GetValue(AutoSelectProperty); set => SetValue(AutoSelectProperty, value); }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // Posted, so the picker has taken the new items (and cleared a selection they lack) first.
        if (propertyName == nameof(ItemsSource) && AutoSelect)
        {
            Dispatcher?.Dispatch(() =>
            {
                if (SelectedIndex < 0 && ItemsSource?.Count > 0)
                {
                    SelectedIndex = 0;
                }
            });
        }
    }
}
