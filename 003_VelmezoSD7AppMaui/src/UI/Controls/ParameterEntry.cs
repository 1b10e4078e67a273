/*
 * Holds two captioned editors that each wrap a MAUI input and bind it to their own bindable
 * property, which binds two ways to the page by default. ParameterEntry's Entry edits Data as
 * text. Switching it to read-only both locks the Entry and rebinds it one way. ParameterCheckBox
 * binds a CheckBox to CheckedData.
 */
namespace Velmezo.SD7.App.Maui.UI.Controls;

/// <summary>
/// A captioned value of a parameter: Data binds to the parameter, the entry shows it and (unless
/// IsReadOnly) writes what is typed back.
/// </summary>
public class ParameterEntry : ContentView
{
    public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(ParameterEntry));
    /// <summary>
    /// Typed as object so any parameter value can be bound; the Entry shows it as text and writes a
    /// string back into Data when edited.
    /// </summary>
    public static readonly BindableProperty DataProperty = BindableProperty.Create(nameof(Data), typeof(object), typeof(ParameterEntry), defaultBindingMode: BindingMode.TwoWay);
    // Read-only, the entry follows Data one way: a value written back would replace the page's binding of Data.
    public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(ParameterEntry),
        propertyChanged: (b, _, readOnly) =>
        {
            ((ParameterEntry)b)._entry.RemoveBinding(Entry.TextProperty);
            ((ParameterEntry)b)._entry.SetBinding(Entry.TextProperty, new Binding(nameof(Data), (bool)readOnly ? BindingMode.OneWay : BindingMode.TwoWay, source: b));
        });
    /// <summary>
    /// The IsReadOnly callback uses this field, which is safe because the callback only runs on a
    /// change from the default false, after construction.
    /// </summary>
    private readonly Entry _entry;

    public ParameterEntry()
    {
        var caption = new Label { VerticalTextAlignment = TextAlignment.Center };
        caption.SetBinding(Label.TextProperty, new Binding(nameof(Caption), source: this));
        _entry = new Entry { MinimumWidthRequest = 80 };
        // Starts two way to match IsReadOnly's default of false; the IsReadOnly callback replaces
        // this binding when the flag changes.
        _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Data), BindingMode.TwoWay, source: this));
        // Besides choosing the binding mode, IsReadOnly stops typing in the Entry through this
        // binding.
        _entry.SetBinding(InputView.IsReadOnlyProperty, new Binding(nameof(IsReadOnly), source: this));
        Content = new HorizontalStackLayout { Spacing = 8, Children = { caption, _entry } };
    }

    public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
    public object Data { get => GetValue(DataProperty); set => SetValue(DataProperty, value); }
    public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
}

/// <summary>
/// A captioned flag of a parameter: CheckedData binds to it.
/// </summary>
public class ParameterCheckBox : HorizontalStackLayout
{
    public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(ParameterCheckBox));
    /// <summary>
    /// The bool defaults to false, so an unbound box starts unchecked.
    /// </summary>
    public static readonly BindableProperty CheckedDataProperty = BindableProperty.Create(nameof(CheckedData), typeof(bool), typeof(ParameterCheckBox), defaultBindingMode: BindingMode.TwoWay);

    public ParameterCheckBox()
    {
        Spacing = 8;
        var caption = new Label { VerticalTextAlignment = TextAlignment.Center };
        caption.SetBinding(Label.TextProperty, new Binding(nameof(Caption), source: this));
        var box = new CheckBox();
        // Bound to this control as source, so the page's data reaches the box only through
        // CheckedData's own binding.
        box.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(CheckedData), BindingMode.TwoWay, source: this));
        Children.Add(caption);
        Children.Add(box);
    }

    public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
    public bool CheckedData { get => (bool)GetValue(CheckedDataProperty); set => SetValue(CheckedDataProperty, value); }
}
