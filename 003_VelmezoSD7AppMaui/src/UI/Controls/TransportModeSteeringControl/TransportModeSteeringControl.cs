/*
 * Shows a horizontal steering gauge by pairing a GraphicsView with a
 * TransportModeSteeringControlDrawable that does all of the painting. Each bindable property has a
 * change callback that copies the new value onto the matching drawable property and calls
 * Invalidate, so the view repaints from the drawable's current state. The drawable holds all
 * drawing state. It is created in the constructor and fed at a few fixed points: RangeStart in the
 * constructor, Value when the view is loaded, and the tick brush, value brush and value whenever
 * the view gets a parent. Any other setting reaches the drawable only when its own property
 * changes, so until then the drawable's own defaults are drawn.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Velmezo.SD7.App.Maui.UI.Controls.TransportModeSteeringControl;

public class TransportModeSteeringControl : GraphicsView
{
    /// <summary>
    /// All of these properties follow one pattern. The callback runs only when the stored value
    /// changes, returns on a null new value, and otherwise calls the matching Update method. For
    /// the double, float and bool properties the boxed new value is never null, so that check never
    /// returns for them.
    /// </summary>
    public static readonly BindableProperty
        ValueBrushProperty = BindableProperty.Create(propertyName: "ValueBrush",
                                                     returnType:   typeof(Brush),
                                                     declaringType: typeof(TransportModeSteeringControl),
                                                     defaultValue: new SolidColorBrush(Colors.Red),
                                                     defaultBindingMode: BindingMode.TwoWay,
                                                     propertyChanged: (bindableObject, _, newValue) =>
                                                     {
                                                         // A null brush is not forwarded, so the drawable
                                                         // keeps the paint it last had.
                                                         if (newValue == null) return;
                                                         if (bindableObject is TransportModeSteeringControl s)
                                                             s.UpdateProgressBrush();
                                                     }),
        TickBrushProperty = BindableProperty.Create("TickBrush", typeof(Brush), typeof(TransportModeSteeringControl),
                                                    new SolidColorBrush(Colors.Black), BindingMode.TwoWay,
                                                    propertyChanged: (bindableObject, _, newValue) =>
                                                    {
                                                        // This black default becomes the tick colour once
                                                        // the view gets a parent, because OnParentChanged
                                                        // pushes TickBrush; the drawable's DarkGray shows
                                                        // only before that.
                                                        if (newValue == null) return;
                                                        if (bindableObject is TransportModeSteeringControl s)
                                                            s.UpdateTickBrush();
                                                    }),
        MiniTickBrushProperty =
            BindableProperty.Create("MiniTickBrush", typeof(Brush), typeof(TransportModeSteeringControl),
                                    new SolidColorBrush(Colors.Gray), BindingMode.TwoWay,
                                    propertyChanged: (bindableObject, _, newValue) =>
                                    {
                                        // MiniTickBrush is pushed neither in the constructor nor
                                        // in OnParentChanged, so the drawable's LightSlateGray
                                        // stays until this property changes.
                                        if (newValue == null) return;
                                        if (bindableObject is TransportModeSteeringControl s)
                                            s.UpdateMiniTickBrush();
                                    }),
        RangeStartProperty = BindableProperty.Create("RangeStart", typeof(double), typeof(TransportModeSteeringControl),
                                                     0.0, BindingMode.TwoWay,
                                                     propertyChanged: (bindableObject, _, newValue) =>
                                                     {
                                                         // RangeEnd and TickInterval default to 0 here but
                                                         // to 20 and 5 in the drawable. Until one of them is
                                                         // set, the drawable keeps its own values, because
                                                         // only a change copies it across. RangeStart is
                                                         // copied once in the constructor.
                                                         if (newValue == null) return;
                                                         if (bindableObject is TransportModeSteeringControl s)
                                                             s.UpdateRangeStart();
                                                     }),
        ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(TransportModeSteeringControl), 0.0,
                                                BindingMode.TwoWay,
                                                propertyChanged: (bindableObject, _, newValue) =>
                                                {
                                                    // Value is the steering reading; the drawable
                                                    // negates it when InverseSteering is false and then
                                                    // places the triangle marker from the result.
                                                    if (newValue == null) return;
                                                    if (bindableObject is TransportModeSteeringControl s)
                                                        s.UpdateValue();
                                                }),
        RangeEndProperty = BindableProperty.Create("RangeEnd", typeof(double), typeof(TransportModeSteeringControl), 0.0,
                                                   BindingMode.TwoWay,
                                                   propertyChanged: (bindableObject, _, newValue) =>
                                                   {
                                                       if (newValue == null) return;
                                                       if (bindableObject is TransportModeSteeringControl s)
                                                           s.UpdateRangeEnd();
                                                   }),
        TickIntervalProperty = BindableProperty.Create("TickInterval", typeof(double), typeof(TransportModeSteeringControl),
                                                       0.0, BindingMode.TwoWay,
                                                       propertyChanged: (bindableObject, _, newValue) =>
                                                       {
                                                           if (newValue == null) return;
                                                           if (bindableObject is TransportModeSteeringControl s)
                                                               s.UpdateTickInterval();
                                                       }),
        FontSizeProperty = BindableProperty.Create("FontSize", typeof(float), typeof(TransportModeSteeringControl), 14f,
                                                   BindingMode.TwoWay,
                                                   propertyChanged: (bindableObject, _, newValue) =>
                                                   {
                                                       // The default of 14 is never copied to the drawable,
                                                       // which draws labels at its own size of 20 until
                                                       // FontSize changes.
                                                       if (newValue == null) return;
                                                       if (bindableObject is TransportModeSteeringControl s)
                                                           s.UpdateFontSize();
                                                   }),
        FontColourProperty = BindableProperty.Create("FontColour", typeof(Color), typeof(TransportModeSteeringControl),
                                                     Colors.Red, BindingMode.TwoWay,
                                                     propertyChanged: (bindableObject, _, newValue) =>
                                                     {
                                                         // Color is a reference type, so a null colour can
                                                         // arrive here; it is skipped and the previous label
                                                         // colour stays.
                                                         if (newValue == null) return;
                                                         if (bindableObject is TransportModeSteeringControl s)
                                                             s.UpdateFontColour();
                                                     }),
        InverseSteeringProperty = BindableProperty.Create("InverseSteering", typeof(bool),
                                                          typeof(TransportModeSteeringControl), true,
                                                          BindingMode.TwoWay,
                                                          propertyChanged: (bindableObject, _, newValue) =>
                                                          {
                                                              // The default of true matches the drawable's Inverse
                                                              // default, so the two agree before any change.
                                                              if (newValue == null) return;
                                                              if (bindableObject is TransportModeSteeringControl s)
                                                                  s.UpdateInverseSteering();
                                                          });

    public TransportModeSteeringControl()
    {
        // One instance is stored both as GraphicsView.Drawable, which the view paints, and in the
        // protected property, which every Update method writes to.
        Drawable                    = TransportModeSteeringControlDrawable = new TransportModeSteeringControlDrawable();
        // With no other settings the drawable then runs from 0 to its own RangeEnd of 20 in steps
        // of 5: 4 gaps and ticks labelled 0, 5, 10, 15, 20.
        UpdateRangeStart();
        // Tick length and the vertical positions of ticks, labels and marker are all derived from
        // the drawn height, so this cap bounds the gauge's layout.
        MaximumHeightRequest        = 150;
        Loaded                      += LinearGauge_Loaded;
        // Background is inherited from the view and has no callback here, so its changes are
        // caught by name and copied to the drawable, which fills with WhiteSmoke until then.
        PropertyChanged += (sender, args) =>
                           {
                               if (args.PropertyName == "Background")
                                   if (sender is TransportModeSteeringControl transportModeSteeringControl)
                                       transportModeSteeringControl.UpdateBackgroundBrush();
                           };
    }

    /// <summary>
    /// Pushes Value once the view is loaded, through the protected UpdateProgress, which does the
    /// same copy as UpdateValue.
    /// </summary>
    private void LinearGauge_Loaded(object sender, EventArgs e)
    {
        UpdateProgress();
    }

    public Brush ValueBrush
    {
        get => (Brush)GetValue(ValueBrushProperty);
        set => SetValue(ValueBrushProperty, value);
    }

    public Brush TickBrush
    {
        get => (Brush)GetValue(TickBrushProperty);
        set => SetValue(TickBrushProperty, value);
    }

    public Brush MiniTickBrush
    {
        get => (Brush)GetValue(MiniTickBrushProperty);
        set => SetValue(MiniTickBrushProperty, value);
    }

    public double RangeStart
    {
        get => (double)GetValue(RangeStartProperty);
        set => SetValue(RangeStartProperty, value);
    }

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double RangeEnd
    {
        get => (double)GetValue(RangeEndProperty);
        set => SetValue(RangeEndProperty, value);
    }

    public double TickInterval
    {
        get => (double)GetValue(TickIntervalProperty);
        set => SetValue(TickIntervalProperty, value);
    }

    public float FontSize
    {
        get => (float)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public Color FontColour
    {
        get => (Color)GetValue(FontColourProperty);
        set => SetValue(FontColourProperty, value);
    }

    public bool InverseSteering
    {
        get => (bool)GetValue(InverseSteeringProperty);
        set => SetValue(InverseSteeringProperty, value);
    }

    /// <summary>
    /// Replacing this property does not change GraphicsView.Drawable, so the view keeps painting
    /// the instance made in the constructor. Each Update method returns without effect while it is
    /// null.
    /// </summary>
    protected TransportModeSteeringControlDrawable TransportModeSteeringControlDrawable { get; set; }

    /// <summary>
    /// Re-applies the tick brush, value brush and value each time the view is attached to a parent;
    /// detaching, when Parent becomes null, pushes nothing.
    /// </summary>
    protected override void OnParentChanged()
    {
        // The base call runs first so Parent already holds the new parent when it is checked.
        base.OnParentChanged();

        if (Parent == null) return;
        UpdateTickBrush();
        UpdateProgressBrush();
        UpdateProgress();
    }

    /// <summary>
    /// Each Update method below copies one control property into the drawable and then invalidates,
    /// so the next Draw uses the new state.
    /// </summary>
    private void UpdateTickBrush()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.TickPaint = TickBrush;
        Invalidate(); //Force invalidate
    }

    private void UpdateMiniTickBrush()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.MiniTickPaint = MiniTickBrush;
        Invalidate(); //Force invalidate
    }

    private void UpdateProgressBrush()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.ValuePaint = ValueBrush;
        Invalidate(); //Force invalidate
    }

    /// <summary>
    /// Protected so subclasses can push Value and redraw; it has the same effect as UpdateValue.
    /// </summary>
    protected void UpdateProgress()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.Value = Value;
        Invalidate(); //Force invalidate
    }

    private void UpdateRangeStart()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.RangeStart = RangeStart;
        Invalidate(); //Force invalidate
    }

    /// <summary>
    /// Because the constructor pushes a RangeStart of 0, setting RangeEnd to 40 with an interval of
    /// 5 gives tick indices 0 to 8, labelled 0 to 40.
    /// </summary>
    private void UpdateRangeEnd()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.RangeEnd = RangeEnd;
        Invalidate(); //Force invalidate
    }

    private void UpdateValue()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.Value = Value;
        Invalidate(); //Force invalidate
    }

    /// <summary>
    /// The drawable truncates TickInterval to an int and divides by it, so a value below 1 makes
    /// the next draw throw DivideByZeroException.
    /// </summary>
    private void UpdateTickInterval()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.TickInterval = TickInterval;
        Invalidate(); //Force invalidate
    }

    private void UpdateBackgroundBrush()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        // The view's Brush is stored as the drawable's Paint, which fills the whole redraw area
        // before anything else is drawn.
        TransportModeSteeringControlDrawable.Background = Background;
        Invalidate(); //Force invalidate
    }

    private void UpdateFontSize()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.FontSize = FontSize;
        Invalidate(); //Force invalidate
    }

    private void UpdateFontColour()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        TransportModeSteeringControlDrawable.FontColour = FontColour;
        Invalidate(); //Force invalidate
    }

    private void UpdateInverseSteering()
    {
        if (TransportModeSteeringControlDrawable == null) return;
        // True shows Value as given; false mirrors the marker across zero.
        TransportModeSteeringControlDrawable.Inverse = InverseSteering;
        Invalidate(); //Force invalidate
    }
}
