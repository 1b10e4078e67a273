/*
 * A MAUI Grid that exposes a pair of left and right buttons as bindable properties, so a page can
 * bind them. Each side has one color and three commands: press down, release up and double press.
 * Every value lives in the bindable property store through GetValue and SetValue, so data
 * bindings, styles and direct assignment all reach the same value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Velmezo.SD7.App.Maui;

public partial class MainSteerButtonPairControl : Grid
{
    public MainSteerButtonPairControl()
    {
        // Loads the paired XAML markup and builds the child elements; it runs before any bound
        // values can reach them.
        InitializeComponent();
    }

    /// <summary>
    /// Registered under the name "LeftColor", so the name must match the CLR property below. Until
    /// a binding or setter supplies a value, the color is EColors.LighterGray.
    /// </summary>
    public static readonly BindableProperty LeftColorProperty = BindableProperty.Create(nameof(LeftColor), typeof(Color), typeof(MainSteerButtonPairControl), EColors.LighterGray);
    public Color LeftColor
    {
        // Reads from the bindable store instead of a backing field, so it returns whatever a
        // binding or style last set.
        get => (Color)GetValue(LeftColorProperty);
        set => SetValue(LeftColorProperty, value);
    }

    /// <summary>
    /// The declared type is Command, so a bound value must be a Command or derive from it. The
    /// default of null means no handler is attached until one is bound.
    /// </summary>
    public static readonly BindableProperty LeftDownCommandProperty = BindableProperty.Create(nameof(LeftDownCommand), typeof(Command), typeof(MainSteerButtonPairControl), null);
    public Command LeftDownCommand
    {
        get => (Command)GetValue(LeftDownCommandProperty);
        set => SetValue(LeftDownCommandProperty, value);
    }

    public static readonly BindableProperty LeftUpCommandProperty = BindableProperty.Create(nameof(LeftUpCommand), typeof(Command), typeof(MainSteerButtonPairControl), null);
    public Command LeftUpCommand
    {
        get => (Command)GetValue(LeftUpCommandProperty);
        set => SetValue(LeftUpCommandProperty, value);
    }

    /// <summary>
    /// Bound separately from the down and up commands, so a double press can trigger its own
    /// action.
    /// </summary>
    public static readonly BindableProperty LeftDoublePressedCommandProperty = BindableProperty.Create(nameof(LeftDoublePressedCommand), typeof(Command), typeof(MainSteerButtonPairControl), null);
    public Command LeftDoublePressedCommand
    {
        get => (Command)GetValue(LeftDoublePressedCommandProperty);
        set => SetValue(LeftDoublePressedCommandProperty, value);
    }

    /// <summary>
    /// The right side repeats the left side's pattern, with the same gray default and null
    /// commands.
    /// </summary>
    public static readonly BindableProperty RightColorProperty = BindableProperty.Create(nameof(RightColor), typeof(Color), typeof(MainSteerButtonPairControl), EColors.LighterGray);
    public Color RightColor
    {
        get => (Color)GetValue(RightColorProperty);
        set => SetValue(RightColorProperty, value);
    }

    public static readonly BindableProperty RightDownCommandProperty = BindableProperty.Create(nameof(RightDownCommand), typeof(Command), typeof(MainSteerButtonPairControl), null);
    public Command RightDownCommand
    {
        get => (Command)GetValue(RightDownCommandProperty);
        set => SetValue(RightDownCommandProperty, value);
    }

    public static readonly BindableProperty RightUpCommandProperty = BindableProperty.Create(nameof(RightUpCommand), typeof(Command), typeof(MainSteerButtonPairControl), null);
    public Command RightUpCommand
    {
        get => (Command)GetValue(RightUpCommandProperty);
        set => SetValue(RightUpCommandProperty, value);
    }

    public static readonly BindableProperty RightDoublePressedCommandProperty = BindableProperty.Create(nameof(RightDoublePressedCommand), typeof(Command), typeof(MainSteerButtonPairControl), null);
    public Command RightDoublePressedCommand
    {
        get => (Command)GetValue(RightDoublePressedCommandProperty);
        set => SetValue(RightDoublePressedCommandProperty, value);
    }
}
