/*
 * The base class stacks a caption, a Switch and a second caption. The two subclasses only choose
 * the orientation and which of their own bindable properties feed the captions. The Switch's
 * IsToggled is bound two ways to the control's IsToggled, which is two way by default. A tap
 * therefore reaches the outer binding, and a model change moves the switch.
 */
namespace Velmezo.SD7.App.Maui.UI.Controls;

/// <summary>
/// A switch between two captions (the first for off, the second for on); IsToggled binds two ways.
/// </summary>
public abstract class LabelledToggleBase : StackLayout
{
    public static readonly BindableProperty IsToggledProperty =
        BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(LabelledToggleBase), false, BindingMode.TwoWay);

    /// <summary>
    /// offText and onText must be properties registered on the subclass itself, since the captions
    /// bind to this control by their names.
    /// </summary>
    protected LabelledToggleBase(StackOrientation orientation, BindableProperty offText, BindableProperty onText)
    {
        Orientation = orientation;
        Spacing = 5;
        var toggle = new Switch();
        // The source is this control, not its BindingContext, so the switch follows IsToggled
        // whatever the page binds the control to.
        toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
        // Child order fixes the layout: the off caption comes first (left or top), then the
        // switch, then the on caption.
        Children.Add(Caption(offText));
        Children.Add(toggle);
        Children.Add(Caption(onText));
    }

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }

    private Label Caption(BindableProperty text)
    {
        var label = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
        // This is a one-way binding by name, so the caption updates whenever the subclass property
        // changes; the empty-string default shows an empty label.
        label.SetBinding(Label.TextProperty, new Binding(text.PropertyName, source: this));
        return label;
    }
}

/// <summary>
/// The horizontal form uses LeftLabelText as the off caption and RightLabelText as the on caption.
/// </summary>
public class LabelledToggleSwitch : LabelledToggleBase
{
    public static readonly BindableProperty LeftLabelTextProperty =
        BindableProperty.Create(nameof(LeftLabelText), typeof(string), typeof(LabelledToggleSwitch), string.Empty);

    public static readonly BindableProperty RightLabelTextProperty =
        BindableProperty.Create(nameof(RightLabelText), typeof(string), typeof(LabelledToggleSwitch), string.Empty);

    public LabelledToggleSwitch() : base(StackOrientation.Horizontal, LeftLabelTextProperty, RightLabelTextProperty)
    {
    }

    public string LeftLabelText
    {
        get => (string)GetValue(LeftLabelTextProperty);
        set => SetValue(LeftLabelTextProperty, value);
    }

    public string RightLabelText
    {
        get => (string)GetValue(RightLabelTextProperty);
        set => SetValue(RightLabelTextProperty, value);
    }
}

/// <summary>
/// The switch with its captions above (off) and below (on).
/// </summary>
public class VerticalLabelledToggleSwitch : LabelledToggleBase
{
    public static readonly BindableProperty TopLabelTextProperty =
        BindableProperty.Create(nameof(TopLabelText), typeof(string), typeof(VerticalLabelledToggleSwitch), string.Empty);

    public static readonly BindableProperty BottomLabelTextProperty =
        BindableProperty.Create(nameof(BottomLabelText), typeof(string), typeof(VerticalLabelledToggleSwitch), string.Empty);

    public VerticalLabelledToggleSwitch() : base(StackOrientation.Vertical, TopLabelTextProperty, BottomLabelTextProperty)
    {
    }

    public string TopLabelText
    {
        get => (string)GetValue(TopLabelTextProperty);
        set => SetValue(TopLabelTextProperty, value);
    }

    public string BottomLabelText
    {
        get => (string)GetValue(BottomLabelTextProperty);
        set => SetValue(BottomLabelTextProperty, value);
    }
}
