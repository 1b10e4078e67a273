/*
 * Builds the manual control dialog's parts in code. The abstract base lays out a bold title and an
 * Auto/Manual switch, and each derived control adds its buttons, switch or entry below them in its
 * own constructor, which runs after the base one. The state each part sets lives in bindable
 * properties on the control itself, created two-way with a false or zero default, so a page can
 * bind them to its view model and the user's input flows back. The title and switches bind with
 * source: this, so they follow the control's own properties rather than its BindingContext.
 */
using Velmezo.SD7.App.Maui.UI.Controls;

namespace Velmezo.SD7.App.Maui.Controls;

/// <summary>
/// The body of the manual control dialog: a title, an Auto/Manual switch (DisableAutoControl) and
/// the controls of one kind, added by the derived classes.
/// </summary>
public abstract class ManualModalControl : VerticalStackLayout
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ManualModalControl));
    /// <summary>
    /// Two-way by default, so a page binding to it carries the switch's changes back without naming
    /// a mode.
    /// </summary>
    public static readonly BindableProperty DisableAutoControlProperty =
        BindableProperty.Create(nameof(DisableAutoControl), typeof(bool), typeof(ManualModalControl), false, BindingMode.TwoWay);

    protected ManualModalControl()
    {
        Spacing = 10;
        var title = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
        title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
        Children.Add(title);
        Children.Add(Toggle("Auto", "Manual", DisableAutoControlProperty));
    }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public bool DisableAutoControl { get => (bool)GetValue(DisableAutoControlProperty); set => SetValue(DisableAutoControlProperty, value); }

    protected LabelledToggleSwitch Toggle(string off, string on, BindableProperty flag)
    {
        var toggle = new LabelledToggleSwitch { LeftLabelText = off, RightLabelText = on };
        // The switch writes to the control's own flag, and that flag's default two-way mode
        // carries the change on to whatever the page bound it to.
        toggle.SetBinding(LabelledToggleBase.IsToggledProperty, new Binding(flag.PropertyName, BindingMode.TwoWay, source: this));
        return toggle;
    }

    /// <summary>
    /// A button that holds the flag true while it is pressed.
    /// </summary>
    protected Button HoldButton(string text, BindableProperty flag)
    {
        var button = new Button { Text = text };
        // Pressed sets the flag true and Released sets it false, so it reads true only while the
        // button is held down.
        button.Pressed += (_, _) => SetValue(flag, true);
        button.Released += (_, _) => SetValue(flag, false);
        return button;
    }

    /// <summary>
    /// Each flag is a bool defaulting to false, two-way, and declared on T, so every derived
    /// control gets its own separate properties.
    /// </summary>
    protected static BindableProperty Flag<T>(string name) => BindableProperty.Create(name, typeof(bool), typeof(T), false, BindingMode.TwoWay);
}

public class LeftRightControl : ManualModalControl
{
    public static readonly BindableProperty LeftButtonPressedProperty = Flag<LeftRightControl>(nameof(LeftButtonPressed));
    public static readonly BindableProperty RightButtonPressedProperty = Flag<LeftRightControl>(nameof(RightButtonPressed));

    public LeftRightControl()
    {
        // The two hold buttons share one row below the switch.
        Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { HoldButton("◀", LeftButtonPressedProperty), HoldButton("▶", RightButtonPressedProperty) } });
    }

    public bool LeftButtonPressed { get => (bool)GetValue(LeftButtonPressedProperty); set => SetValue(LeftButtonPressedProperty, value); }
    public bool RightButtonPressed { get => (bool)GetValue(RightButtonPressedProperty); set => SetValue(RightButtonPressedProperty, value); }
}

public class TopBottomControl : ManualModalControl
{
    public static readonly BindableProperty TopButtonPressedProperty = Flag<TopBottomControl>(nameof(TopButtonPressed));
    public static readonly BindableProperty BottomButtonPressedProperty = Flag<TopBottomControl>(nameof(BottomButtonPressed));

    public TopBottomControl()
    {
        // These go straight into the base stack, one above the other below the switch.
        Children.Add(HoldButton("▲", TopButtonPressedProperty));
        Children.Add(HoldButton("▼", BottomButtonPressedProperty));
    }

    public bool TopButtonPressed { get => (bool)GetValue(TopButtonPressedProperty); set => SetValue(TopButtonPressedProperty, value); }
    public bool BottomButtonPressed { get => (bool)GetValue(BottomButtonPressedProperty); set => SetValue(BottomButtonPressedProperty, value); }
}

public class LatchControl : ManualModalControl
{
    public static readonly BindableProperty LatchOpenProperty = Flag<LatchControl>(nameof(LatchOpen));

    public LatchControl()
    {
        // The latch uses a switch, not a hold button, so it stays open until switched back.
        Children.Add(Toggle("Closed", "Open", LatchOpenProperty));
    }

    public bool LatchOpen { get => (bool)GetValue(LatchOpenProperty); set => SetValue(LatchOpenProperty, value); }
}

public class DownPressureControl : ManualModalControl
{
    public static readonly BindableProperty DownPressureManualProperty =
        BindableProperty.Create(nameof(DownPressureManual), typeof(decimal), typeof(DownPressureControl), 0M, BindingMode.TwoWay);

    public DownPressureControl()
    {
        var entry = new Entry { Placeholder = "Down pressure %", Keyboard = Keyboard.Numeric };
        // The entry's text is bound two-way to a decimal, so typed text reaches DownPressureManual
        // only through the binding's conversion to decimal.
        entry.SetBinding(Entry.TextProperty, new Binding(nameof(DownPressureManual), BindingMode.TwoWay, source: this));
        Children.Add(entry);
    }

    public decimal DownPressureManual { get => (decimal)GetValue(DownPressureManualProperty); set => SetValue(DownPressureManualProperty, value); }
}
