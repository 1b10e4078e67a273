/*
 * Extends the platform picker with bindable properties. BgColor and TextAlign copy their value
 * onto the built-in BackgroundColor and HorizontalTextAlignment in their callbacks. AutoSelect
 * drives SelectFirstIfNone, which also runs whenever ItemsSource changes. Between them these cover
 * either order: items arriving before the flag, or the flag before the items.
 */
using System.Collections;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A picker drawn with a caret: BgColor fills it, TextAlign aligns the chosen item, and with AutoSelect the first
/// item is chosen when items arrive and none is chosen.
/// </summary>
public class FAPickerCaretDown : Picker
{
    public static readonly BindableProperty BgColorProperty = BindableProperty.Create(nameof(BgColor), typeof(Color), typeof(FAPickerCaretDown), null, propertyChanged: (b, o, n) => ((FAPickerCaretDown)b).BackgroundColor = (Color)n);
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(FAPickerCaretDown), null);
    public static readonly BindableProperty TextAlignProperty = BindableProperty.Create(nameof(TextAlign), typeof(TextAlignment), typeof(FAPickerCaretDown), TextAlignment.Start, propertyChanged: (b, o, n) => ((FAPickerCaretDown)b).HorizontalTextAlignment = (TextAlignment)n);
    public static readonly BindableProperty ShowLabelTitleProperty = BindableProperty.Create(nameof(ShowLabelTitle), typeof(bool), typeof(FAPickerCaretDown), false);
    public static readonly BindableProperty AutoSelectProperty = BindableProperty.Create(nameof(AutoSelect), typeof(bool), typeof(FAPickerCaretDown), false, propertyChanged: (b, o, n) => ((FAPickerCaretDown)b).SelectFirstIfNone());

    public FAPickerCaretDown()
    {
        // Listening to the control's own PropertyChanged catches a new ItemsSource whether it was
        // set directly or through a binding.
        PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ItemsSource))
                SelectFirstIfNone();
        };
    }

    public Color BgColor { get => (Color)GetValue(BgColorProperty); set => SetValue(BgColorProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public TextAlignment TextAlign { get => (TextAlignment)GetValue(TextAlignProperty); set => SetValue(TextAlignProperty, value); }
    public bool ShowLabelTitle { get => (bool)GetValue(ShowLabelTitleProperty); set => SetValue(ShowLabelTitleProperty, value); }
    public bool AutoSelect { get => (bool)GetValue(AutoSelectProperty); set => SetValue(AutoSelectProperty, value); }

    private void SelectFirstIfNone()
    {
        // Only a source that implements IList counts. An empty list or any other enumerable leaves
        // nothing chosen, and an existing choice is never replaced. Turning AutoSelect off does
        // not clear a selection. Example: with AutoSelect on, items [A, B] and nothing chosen,
        // index 0 (A) becomes the choice.
        if (AutoSelect && SelectedItem is null && ItemsSource is IList { Count: > 0 })
            SelectedIndex = 0;
    }
}
