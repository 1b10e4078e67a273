/*
 * Defines a MAUI grid control with a title, a value and two buttons, top and bottom, each with its
 * own label, colour and three commands. Every setting is a bindable property, so a page can bind
 * to it. Only Title and Value have change callbacks, which copy the new text into the named
 * TitleLabel and ValueLabel. The labels, colours and commands have no callback, so this code never
 * applies them; anything that shows them or runs them has to read them through bindings.
 */
using System.Windows.Input;

namespace TormeVan.Maui.Features.Joystick.Controls;

public partial class JoystickButtonPairControl : Grid
{
    /// <summary>
    /// The string.Empty default means the callback only runs once a different value is set. Until
    /// then TitleLabel keeps whatever text it was given when it was created.
    /// </summary>
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(JoystickButtonPairControl),
        string.Empty, propertyChanged: TitlePropertyChanged);

    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(JoystickButtonPairControl),
        string.Empty, propertyChanged: ValuePropertyChanged);

    public static readonly BindableProperty TopLabelProperty = BindableProperty.Create(nameof(TopLabel), typeof(string), typeof(JoystickButtonPairControl), 
        string.Empty);

    /// <summary>
    /// LightGrey is the default for each button's colour until a caller sets one. The same default
    /// is used for BottomColor.
    /// </summary>
    public static readonly BindableProperty TopColorProperty = BindableProperty.Create(nameof(TopColor), typeof(Color), typeof(JoystickButtonPairControl),
        Colors.LightGrey);
    
    /// <summary>
    /// No default value is passed, so this command is null until it is bound. The same holds for
    /// the other five command properties.
    /// </summary>
    public static readonly BindableProperty TopDownCommandProperty = BindableProperty.Create(nameof(TopDownCommand), typeof(ICommand), typeof(JoystickButtonPairControl));
    
    public static readonly BindableProperty TopUpCommandProperty = BindableProperty.Create(nameof(TopUpCommand), typeof(ICommand), typeof(JoystickButtonPairControl));

    public static readonly BindableProperty TopDoublePressedCommandProperty = BindableProperty.Create(nameof(TopDoublePressedCommand), typeof(ICommand), typeof(JoystickButtonPairControl));



    public static readonly BindableProperty BottomLabelProperty = BindableProperty.Create(nameof(BottomLabel), typeof(string), typeof(JoystickButtonPairControl),
        string.Empty);

    public static readonly BindableProperty BottomColorProperty = BindableProperty.Create(nameof(BottomColor), typeof(Color), typeof(JoystickButtonPairControl),
        Colors.LightGrey);

    public static readonly BindableProperty BottomDownCommandProperty = BindableProperty.Create(nameof(BottomDownCommand), typeof(ICommand), typeof(JoystickButtonPairControl));

    public static readonly BindableProperty BottomUpCommandProperty = BindableProperty.Create(nameof(BottomUpCommand), typeof(ICommand), typeof(JoystickButtonPairControl));

    public static readonly BindableProperty BottomDoublePressedCommandProperty = BindableProperty.Create(nameof(BottomDoublePressedCommand), typeof(ICommand), typeof(JoystickButtonPairControl));



    public JoystickButtonPairControl()
    {
        // Creates the named TitleLabel and ValueLabel that the change callbacks write to. Without
        // this call those fields stay null and the first Title or Value change would throw.
        InitializeComponent();
    }



    public string Title
    {
        get
        {
            return (string)GetValue(TitleProperty);
        }
        set
        {
            SetValue(TitleProperty, value);
        }
    }

    /// <summary>
    /// The framework calls this with the control as a plain BindableObject. The type check skips
    /// any other object, and the new value is copied straight into the label.
    /// </summary>
    private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is JoystickButtonPairControl control)
        {
            // A null Title passes through the cast, so it clears the label text.
            control.TitleLabel.Text = (string)newValue;
        }
    }



    public string Value
    {
        get
        {
            return (string)GetValue(ValueProperty);
        }
        set
        {
            SetValue(ValueProperty, value);
        }
    }

    /// <summary>
    /// Works the same way as TitlePropertyChanged, but writes the new text into ValueLabel. The
    /// bound Value and the text on screen stay equal after each change.
    /// </summary>
    private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is JoystickButtonPairControl control)
        {
            control.ValueLabel.Text = (string)newValue;
        }
    }



    /// <summary>
    /// The top button's caption and colour are only stored here. Nothing in this code pushes them
    /// to a child view.
    /// </summary>
    public string TopLabel
    {
        get
        {
            return (string)GetValue(TopLabelProperty);
        }
        set
        {
            SetValue(TopLabelProperty, value);
        }
    }

    public Color TopColor
    {
        get
        {
            return (Color)GetValue(TopColorProperty);
        }
        set
        {
            SetValue(TopColorProperty, value);
        }
    }

    public ICommand TopDownCommand
    {
        get
        {
            return (ICommand)GetValue(TopDownCommandProperty);
        }
        set
        {
            SetValue(TopDownCommandProperty, value);
        }
    }

    public ICommand TopUpCommand
    {
        get
        {
            return (ICommand)GetValue(TopUpCommandProperty);
        }
        set
        {
            SetValue(TopUpCommandProperty, value);
        }
    }

    public ICommand TopDoublePressedCommand
    {
        get
        {
            return (ICommand)GetValue(TopDoublePressedCommandProperty);
        }
        set
        {
            SetValue(TopDoublePressedCommandProperty, value);
        }
    }



    /// <summary>
    /// The bottom button's caption and colour are only stored here, the same way as the top
    /// button's.
    /// </summary>
    public string BottomLabel
    {
        get
        {
            return (string)GetValue(BottomLabelProperty);
        }
        set
        {
            SetValue(BottomLabelProperty, value);
        }
    }

    public Color BottomColor
    {
        get
        {
            return (Color)GetValue(BottomColorProperty);
        }
        set
        {
            SetValue(BottomColorProperty, value);
        }
    }


    public ICommand BottomDownCommand
    {
        get
        {
            return (ICommand)GetValue(BottomDownCommandProperty);
        }
        set
        {
            SetValue(BottomDownCommandProperty, value);
        }
    }

    public ICommand BottomUpCommand
    {
        get
        {
            return (ICommand)GetValue(BottomUpCommandProperty);
        }
        set
        {
            SetValue(BottomUpCommandProperty, value);
        }
    }

    public ICommand BottomDoublePressedCommand
    {
        get
        {
            return (ICommand)GetValue(BottomDoublePressedCommandProperty);
        }
        set
        {
            SetValue(BottomDoublePressedCommandProperty, value);
        }
    }

}
