/*
 * A MAUI grid control that pairs two hold-to-steer buttons with a title and with manual-control
 * and speed settings, all exposed as bindable properties. The press and release commands set
 * LeftButtonParameter and RightButtonParameter to true or false. Because those properties bind
 * two-way, the held state flows back to whatever is bound to them. Release also returns the
 * matching button to its "Normal" visual state. EnableFastMovement is derived from
 * ManualSpeedParameter, and the speed property's change callback re-announces it.
 */
using System.Windows.Input;

using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using MR.Gestures;
using Velmezo.SD7.App.Maui;

namespace Velmezo.SD7.App.Maui.UI.Controls;


public partial class SteerButtonPairControl : Grid
{
    public SteerButtonPairControl()
    {
        // Builds the XAML tree, which creates TitleLabel, LeftButton and RightButton; the title
        // callback and the release commands touch these, so they need this call to have run first.
        InitializeComponent();
    }

    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(SteerButtonPairControl),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: TitlePropertyChanged);

    /// <summary>
    /// Copies the title into TitleLabel by hand instead of through a XAML binding. The cast assumes
    /// the new value is a string.
    /// </summary>
    private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Any other bindable object is ignored, so the shared static callback cannot write to the
        // wrong control.
        if (bindable is SteerButtonPairControl control)
        {
            control.TitleLabel.Text = (string)newValue;
        }
    }

    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    /// <summary>
    /// Two-way binding lets the pressed state set by the commands below reach the bound source
    /// without extra wiring.
    /// </summary>
    public static BindableProperty LeftButtonParameterProperty =
        BindableProperty.Create(nameof(LeftButtonParameter),
                                typeof(bool),
                                typeof(SteerButtonPairControl),
                                default(bool),
                                defaultBindingMode: BindingMode.TwoWay);

    public bool LeftButtonParameter { 
        get => (bool)GetValue(LeftButtonParameterProperty);
        set => SetValue(LeftButtonParameterProperty, value);    
    }

    ICommand? _leftDownCommand;
    /// <summary>
    /// The command is created on first read and cached in the field, so every read returns the same
    /// instance. Pressing only raises the flag.
    /// </summary>
    public ICommand LeftDownCommand => _leftDownCommand ??= new Command(() => {
        LeftButtonParameter = true;
    });

    ICommand? _leftUpCommand;
    /// <summary>
    /// Releasing clears the flag and forces LeftButton back to "Normal", so the button does not
    /// keep a pressed look after the finger lifts.
    /// </summary>
    public ICommand LeftUpCommand => _leftUpCommand ??= new Command(() => {
        LeftButtonParameter = false;
        VisualStateManager.GoToState(LeftButton, "Normal");
    });

    ICommand? _rightDownCommand;
    public ICommand RightDownCommand => _rightDownCommand ??= new Command(() => {
        RightButtonParameter = true;
    });

    ICommand? _rightUpCommand;
    /// <summary>
    /// Mirrors the left release for RightButton.
    /// </summary>
    public ICommand RightUpCommand => _rightUpCommand ??= new Command(() => {
        RightButtonParameter = false;
        VisualStateManager.GoToState(RightButton, "Normal");
    });

    public static BindableProperty RightButtonParameterProperty =
        BindableProperty.Create(nameof(RightButtonParameter),
                                typeof(bool),
                                typeof(SteerButtonPairControl),
                                default(bool),
                                defaultBindingMode: BindingMode.TwoWay);

    public bool RightButtonParameter
    {
        get => (bool)GetValue(RightButtonParameterProperty);
        set => SetValue(RightButtonParameterProperty, value);
    }

    /// <summary>
    /// Defaults to true, so the manual-only switch shows unless a page turns it off.
    /// </summary>
    public static BindableProperty ShowManualOnlySwitchProperty =
        BindableProperty.Create(nameof(ShowManualOnlySwitch),
                                typeof(bool),
                                typeof(SteerButtonPairControl),
                                defaultValue: true,
                                defaultBindingMode: BindingMode.OneWay);

    public bool ShowManualOnlySwitch
    {
        get => (bool)GetValue(ShowManualOnlySwitchProperty);
        set => SetValue(ShowManualOnlySwitchProperty, value);
    }

    public static BindableProperty ManualControlParameterProperty =
        BindableProperty.Create(nameof(ManualControlParameter),
                                typeof(bool),
                                typeof(SteerButtonPairControl),
                                default(bool),
                                defaultBindingMode: BindingMode.TwoWay);

    public bool ManualControlParameter
    {
        get => (bool)GetValue(ManualControlParameterProperty);
        set => SetValue(ManualControlParameterProperty, value);
    }

    /// <summary>
    /// The default of 100 makes EnableFastMovement start as true. EnableFastMovement is computed
    /// rather than stored, so this callback raises its change notification whenever the speed
    /// changes.
    /// </summary>
    public static BindableProperty ManualSpeedParameterProperty =
        BindableProperty.Create(nameof(ManualSpeedParameter),
                                typeof(decimal),
                                typeof(SteerButtonPairControl),
                                defaultValue: (decimal)100,
                                propertyChanged: (bindableObject, oldValue, newValue) =>
                                {
                                    (bindableObject as SteerButtonPairControl)?.OnPropertyChanged(nameof(EnableFastMovement));

                                },
                                defaultBindingMode: BindingMode.TwoWay);

    public decimal ManualSpeedParameter
    {
        get => (decimal)GetValue(ManualSpeedParameterProperty);
        set => SetValue(ManualSpeedParameterProperty, value);
    }
    /// <summary>
    /// The comparison is strict. A speed of 50 reads as false and 51 reads as true. Setting true
    /// writes 100 and false writes 0, so a speed of 70 reads as true but is left unchanged until
    /// this setter runs.
    /// </summary>
    public bool EnableFastMovement
    {
        get
        {
            return ManualSpeedParameter > 50 ? true : false;
        }
        set => ManualSpeedParameter = value ? 100 : 0;
    }

    /// <summary>
    /// There is no default command; it stays null until a binding or caller supplies one.
    /// </summary>
    public static readonly BindableProperty ManualControlCommandProperty =
        BindableProperty.Create(propertyName: nameof(ManualControlCommand),
                          returnType: typeof(ICommand),
                          declaringType: typeof(SteerButtonPairControl),
                          defaultValue: null,
                          defaultBindingMode: BindingMode.OneWay);

    public ICommand ManualControlCommand
    {
        get { return (ICommand)GetValue(ManualControlCommandProperty); }
        set { SetValue(ManualControlCommandProperty, value); }
    }
}
