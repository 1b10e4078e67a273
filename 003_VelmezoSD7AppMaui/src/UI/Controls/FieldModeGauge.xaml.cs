using Microsoft.Maui.Controls.Shapes;

namespace Velmezo.SD7.App.Maui.UI.Controls;

public partial class FieldModeGauge : ContentView
{
    #region Properties

    #region Value

    /// <summary> Value bindable property. </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
        nameof(Value), typeof(double), typeof(FieldModeGauge),
        defaultValue: 0.0d,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue == null || bindableObject is not FieldModeGauge component)
                return;
            component.UpdateProgress();
        });

    /// <summary> Gets or sets Value. </summary>
    /// <value> Value. </value>
    public double Value
    {
        get { return (double)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }

    #endregion

    #region ValueBrush

    /// <summary> ValueBrush bindable property. </summary>
    public static readonly BindableProperty ValueBrushProperty = BindableProperty.Create(
        nameof(ValueBrush), typeof(Brush), typeof(FieldModeGauge),
        defaultValue: new SolidColorBrush(Colors.Blue),
        defaultBindingMode: BindingMode.TwoWay);

    /// <summary> Gets or sets Value color. </summary>
    /// <value> Value color. </value>
    public Brush ValueBrush
    {
        get { return (Brush)GetValue(ValueBrushProperty); }
        set { SetValue(ValueBrushProperty, value); }
    }

    #endregion

    #region BackgroundBrush

    /// <summary> BackgroundBrush bindable property. </summary>
    public static readonly BindableProperty BackgroundBrushProperty = BindableProperty.Create(
        nameof(BackgroundBrush), typeof(Brush), typeof(FieldModeGauge),
        defaultValue: new SolidColorBrush(Colors.Blue),
        defaultBindingMode: BindingMode.TwoWay);

    /// <summary> Gets or sets Background color. </summary>
    /// <value> Background color. </value>
    public Brush BackgroundBrush
    {
        get { return (Brush)GetValue(BackgroundBrushProperty); }
        set { SetValue(BackgroundBrushProperty, value); }
    }

    #endregion

    #region MinimumValue

    /// <summary> MinimumValue bindable property. </summary>
    public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(
        nameof(MinimumValue), typeof(double), typeof(FieldModeGauge),
        defaultValue: 0.0d,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: (bindableObject, oldMinimumValue, newMinimumValue) =>
        {
            if (newMinimumValue == null || bindableObject is not FieldModeGauge component)
                return;
            // MiddleValue is computed and has no bindable property, so its label only refreshes
            // when this change is raised by hand.
            component.OnPropertyChanged(nameof(MiddleValue));
            component.UpdateProgress();
        });

    /// <summary> Gets or sets Minimum. </summary>
    /// <value> Minimum. </value>
    public double MinimumValue
    {
        get { return (double)GetValue(MinimumValueProperty); }
        set { SetValue(MinimumValueProperty, value); }
    }

    #endregion

    #region MaximumValue

    /// <summary> MaximumValue bindable property. </summary>
    public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(
        nameof(MaximumValue), typeof(double), typeof(FieldModeGauge),
        defaultValue: 0.0d,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: (bindableObject, oldMaximumValue, newMaximumValue) =>
        {
            if (newMaximumValue == null || bindableObject is not FieldModeGauge component)
                return;
            // Same reason as for MinimumValue: the middle label depends on both limits.
            component.OnPropertyChanged(nameof(MiddleValue));
            component.UpdateProgress();
        });

    /// <summary> Gets or sets Maximum value. </summary>
    /// <value> Maximum value. </value>
    public double MaximumValue
    {
        get { return (double)GetValue(MaximumValueProperty); }
        set { SetValue(MaximumValueProperty, value); }
    }

    #endregion

    #region MiddleValue

    /// <summary> Gets Middle value. </summary>
    /// <value> Middle value. </value>
    public double MiddleValue => Math.Round((MaximumValue + MinimumValue) / 2, MidpointRounding.ToEven);

    #endregion

    #endregion

    #region Constructor

    /// <summary> Initializes a new instance of the <see cref="FieldModeGauge" /> class. </summary>
    public FieldModeGauge()
    {
        // Creates PbValue, which the Value callback writes to. Value must not change before this
        // runs.
        InitializeComponent();
    }

    /// <summary> Recomputes the bar from Value and the current limits. </summary>
    private void UpdateProgress()
    {
        var gauge = Value;
        // Maps Value onto 0..1 for the bar; for example, with limits 0 and 100 a value of 25
        // gives 0.25. The bar is also recomputed when either limit changes.
        var linearValue = (gauge - MinimumValue) / (MaximumValue - MinimumValue);
        // The clamps also replace the infinite or NaN result the division gives when both
        // limits are equal.
        if (gauge >= MaximumValue)
            linearValue = 1.0;
        // This check runs after the upper clamp, so when both limits are equal the bar shows
        // empty.
        if (gauge <= MinimumValue)
            linearValue = 0.0;
        PbValue.Progress = linearValue;
    }

    #endregion
}
