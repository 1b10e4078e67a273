/*
 * Draws an on-screen joystick and turns drags on it into two signed values sent to a bound
 * command. A square touch box sits centered over a background image and holds a small base image
 * and a larger draggable knob, which are sized and centered whenever the box resizes. Pressing the
 * knob arms dragging, pressing anywhere in the box records a start point, and each pan moves the
 * knob by the finger's offset from that start. Every position passes through one chain: it is
 * mapped to center-origin, Y-up coordinates, kept within a circle, scaled so the circle's edge is
 * 100, and passed to PointerChanged. Releasing the box snaps the knob back to center.
 */
namespace TormeVan.Maui.Features.Joystick.Controls;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MR.Gestures;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TormeVan.Common;
using Colors = Microsoft.Maui.Graphics.Colors;
using Image = Microsoft.Maui.Controls.Image;
using Layout = Microsoft.Maui.Controls.Layout;

public class Joystick : Microsoft.Maui.Controls.Grid, INotifyPropertyChanged
{
    // Bindable Properties
    public static readonly BindableProperty PointerChangedProperty
        = BindableProperty.Create(nameof(PointerChanged), typeof(ICommand), typeof(Joystick));

    // UI Elements
    private readonly MR.Gestures.AbsoluteLayout _joybox;
    private readonly MR.Gestures.Image _pointer;
    private readonly Image _backCircle;
    private readonly Image _stickBase;

    // Internal fields
    double _maxCircleX;
    double _maxCirlceY;
    double _hypotenuse;

    /// <summary>
    /// Set only when the knob is pressed while the control is enabled, and cleared when the knob is
    /// released; panning is ignored while it is false.
    /// </summary>
    bool _grabbed;
    /// <summary>
    /// Touch point, in box coordinates, where the current press began. Pan offsets are measured
    /// from it so the knob does not jump to the finger.
    /// </summary>
    private Point _grabPosition;
    /// <summary>
    /// Clamped knob center in axis coordinates (origin at the box center, Y up), kept in step by
    /// the JoystickAxisXPosition and JoystickAxisYPosition setters.
    /// </summary>
    private Point _joystickAxisPosition;
    /// <summary>
    /// Box center in box coordinates, recomputed after every resize.
    /// </summary>
    private Point _origin;
    private sbyte _scaledX;
    private sbyte _scaledY;
    private double _joystickAxisXPosition;
    private double _joystickAxisYPosition;
    private double _pointerAxisXPosition;
    private double _pointerAxisYPosition;
    private double _joystickAngle;
    double _theta;
    double _joystickAxisWidth;
    double _joystickAxisHeight;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises this class's own PropertyChanged with the calling property's name; the axis-size and
    /// axis-position properties below never call it.
    /// </summary>
    void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    // Public Properties
    public Microsoft.Maui.Controls.Grid JoystickLayout { get; init; }

    public double MaxCircleX
    {
        get => _maxCircleX;
        set { _maxCircleX = value; RaisePropertyChanged(); }
    }

    public double MaxCircleY
    {
        get => _maxCirlceY;
        set { _maxCirlceY = value; RaisePropertyChanged(); }
    }

    public double Hypotenuse
    {
        get => _hypotenuse;
        set { _hypotenuse = value; RaisePropertyChanged(); }
    }

    public sbyte ScaledX
    {
        get => _scaledX;
        set
        {
            // The early return compares the unclamped value, so setting the same value again
            // raises no notification; other values are clamped into the EConstants joystick range.
            if (_scaledX == value) return;
            _scaledX = value < EConstants.MIN_JOYSTICK_POSITION ? EConstants.MIN_JOYSTICK_POSITION : value > EConstants.MAX_JOYSTICK_POSITION ? EConstants.MAX_JOYSTICK_POSITION : value;
            RaisePropertyChanged();
        }
    }

    public sbyte ScaledY
    {
        get => _scaledY;
        set
        {
            if (_scaledY == value) return;
            _scaledY = value < EConstants.MIN_JOYSTICK_POSITION ? EConstants.MIN_JOYSTICK_POSITION : value > EConstants.MAX_JOYSTICK_POSITION ? EConstants.MAX_JOYSTICK_POSITION : value;
            RaisePropertyChanged();
        }
    }

    public ICommand PointerChanged
    {
        get => (ICommand)GetValue(PointerChangedProperty);
        set => SetValue(PointerChangedProperty, value);
    }

    public double Theta { get => _theta; set => _theta = value; }
    public double JoystickAxisWidth { get => _joystickAxisWidth; set => _joystickAxisWidth = value; }
    public double JoystickAxisHeight { get => _joystickAxisHeight; set => _joystickAxisHeight = value; }

    public double JoystickAxisXPosition
    {
        get => _joystickAxisXPosition;
        set { _joystickAxisXPosition = value; _joystickAxisPosition.X = value; }
    }

    public double JoystickAxisYPosition
    {
        get => _joystickAxisYPosition;
        set { _joystickAxisYPosition = value; _joystickAxisPosition.Y = value; }
    }

    public double PointerAxisXPosition
    {
        get => _pointerAxisXPosition;
        set { _pointerAxisXPosition = value; RaisePropertyChanged(); }
    }

    public double PointerAxisYPosition
    {
        get => _pointerAxisYPosition;
        set { _pointerAxisYPosition = value; RaisePropertyChanged(); }
    }

    public double JoystickAngle
    {
        get => _joystickAngle;
        set { _joystickAngle = value; RaisePropertyChanged(); }
    }

    public Joystick()
    {
        // Initialize components
        _joybox = new MR.Gestures.AbsoluteLayout { BackgroundColor = Colors.Transparent };
        _pointer = new MR.Gestures.Image
        {
            Source = "joystick.png"
        };
        _backCircle = new Image
        {
            Source = "joystickbackground.png",
            Aspect = Aspect.Fill
        };
        _stickBase = new Image
        {
            Source = "stickbase.png"
        };

        // A single star row and column let JoystickLayout take all the space inside the 8-unit
        // margin.
        Margin = new Thickness(8);
        RowDefinitions = [ new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } ];
        ColumnDefinitions = [ new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } ];

        // Attach event handlers
        _pointer.Down += Pointer_Down;
        _pointer.Up += Pointer_Up;
        _joybox.Panning += Joybox_Panning;
        _joybox.Up += Joybox_Up;
        _joybox.Down += Joybox_Down;
        _joybox.SizeChanged += JoystickAbsolute_SizeChanged;

        // Create layout
        // MAUI's compatibility RelativeLayout needs UseMauiCompatibility (a package not served here); a
        // one-cell grid whose children are held square on its size gives the same placement.
        JoystickLayout = new Microsoft.Maui.Controls.Grid();
        JoystickLayout.SizeChanged += (_, _) =>
        {
            // Example: at 300 by 200, both the background and the touch box become 200 by 200 and
            // stay centered, so the touch area is always square.
            foreach (var child in JoystickLayout.Children.OfType<View>())
                child.WidthRequest = child.HeightRequest = Math.Min(JoystickLayout.Width, JoystickLayout.Height);
        };

        AddViewToJoystickRelativeLayout(_backCircle);
        // The background is added first so the touch box and its images draw above it.
        AddViewToJoystickRelativeLayout(_joybox);

        Children.Add(JoystickLayout);
    }

    void AddViewToJoystickRelativeLayout(View view)
    {
        view.HorizontalOptions = view.VerticalOptions = LayoutOptions.Center;
        JoystickLayout.Children.Add(view);
    }

    void JoystickAbsolute_SizeChanged(object? sender, EventArgs e)
    {
        // Order matters: sizes come first because later steps read WidthRequest and
        // JoystickAxisWidth. AddChildren clears before adding, so repeated resizes do not
        // duplicate images. Both images are then centered through the default point (0, 0).
        SetJoystickElementSizes();
        AddChildren();
        SetOrigin();
        PositionViewInAbsoluteLayout(_pointer);
        PositionViewInAbsoluteLayout(_stickBase);
    }

    void Pointer_Up(object? sender, DownUpEventArgs e)
    {
        _grabbed = false;
    }

    void Pointer_Down(object? sender, DownUpEventArgs e)
    {
        if (IsEnabled)
        {
            _grabbed = true;
        }
    }

    void Joybox_Up(object? sender, DownUpEventArgs e)
    {
        // For a square box, the center runs through the chain as pointer axis (0, 0), angle 0 and
        // scaled (0, 0), so the command is told the stick is centered; the knob is then placed at
        // the default point.
        _grabPosition = _origin;
        ConvertCapturedCoordToAxis(_grabPosition);
        PositionViewInAbsoluteLayout(_pointer);
    }

    void Joybox_Down(object? sender, DownUpEventArgs e)
    {
        _grabPosition = e.Center;
    }

    void Joybox_Panning(object? sender, PanEventArgs e)
    {
        if (!_grabbed) return;

        // Example: with the origin at (100, 100), a press at (120, 90) and a pan to (150, 60) give
        // (130, 70), which is 30 right of and 30 above center.
        var x = e.Center.X - _grabPosition.X + _origin.X;
        var y = e.Center.Y - _grabPosition.Y + _origin.Y;

        ConvertCapturedCoordToAxis(new Point(x, y));
        PositionViewInAbsoluteLayout(_pointer, _joystickAxisPosition);
    }

    void SetJoystickElementSizes()
    {
        JoystickAxisWidth = _joybox.Width;
        JoystickAxisHeight = _joybox.Height;

        _pointer.WidthRequest = 0.4 * JoystickAxisWidth;
        _pointer.HeightRequest = 0.4 * JoystickAxisHeight;

        _stickBase.WidthRequest = 0.5 * _pointer.WidthRequest;
        _stickBase.HeightRequest = 0.5 * _pointer.HeightRequest;
    }

    void AddChildren()
    {
        _joybox.Children.Clear();
        _joybox.Children.Add(_stickBase);
        _joybox.Children.Add(_pointer);
    }

    void SetOrigin()
    {
        _origin = new Point(JoystickAxisWidth / 2, JoystickAxisHeight / 2);
    }

    void PositionViewInAbsoluteLayout(VisualElement view, Point point = new())
    {
        // Example: in a 200 by 200 box with an 80 by 80 knob, axis point (30, 30) becomes absolute
        // (130, 70), then top-left (90, 30), which centers the knob on the point.
        var absolutePoint = ConvertPointToAbsolute(point);
        absolutePoint.X -= view.WidthRequest / 2;
        absolutePoint.Y -= view.HeightRequest / 2;
        Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutBounds(view, new Rect(absolutePoint, new Size(view.WidthRequest, view.HeightRequest)));
    }

    Point ConvertPointToAbsolute(Point point)
    {
        point.X = point.X + JoystickAxisWidth / 2;
        point.Y = -point.Y + JoystickAxisHeight / 2;
        return point;
    }

    void ConvertCapturedCoordToAxis(Point point)
    {
        // Each step reads what the previous one set: the angle from the pointer position, the
        // circle point from the angle, the clamped position from both, and the scaled values from
        // the clamped position.
        UpdatePointerAxisPosition(point);
        UpdateAngle();
        UpdateMaxCirclePostition();
        UpdateJoystickAxisPosition();
        UpdateScaled();
    }

    void UpdatePointerAxisPosition(Point point)
    {
        PointerAxisXPosition = point.X - JoystickAxisHeight / 2;
        // Maps box coordinates to center-origin, Y-up values. Both axes use the height, which
        // finds the center because the box is held square. In a 200 box, (130, 70) gives (30, 30).
        PointerAxisYPosition = JoystickAxisHeight - point.Y - JoystickAxisHeight / 2;
    }

    void UpdateAngle()
    {
        var angle = Math.Atan2(PointerAxisYPosition, PointerAxisXPosition);
        // Atan2 returns -π to π, and adding 2π to negative results gives 0 to 2π. So (0, -10)
        // gives 3π/2, or 270 degrees.
        Theta = angle < 0 ? angle + 2.0 * Math.PI : angle;
        JoystickAngle = Theta * 180.0 / Math.PI;
    }

    void UpdateMaxCirclePostition()
    {
        // This is a point on the largest circle the knob's center can reach without leaving the
        // box. Its radius is half the box minus half the knob: 100 - 40 = 60. At 45 degrees the
        // point is about (42.4, 42.4).
        MaxCircleY = Math.Sin(Theta) * (JoystickAxisHeight / 2 - _pointer.HeightRequest / 2);
        MaxCircleX = Math.Cos(Theta) * (JoystickAxisWidth / 2 - _pointer.WidthRequest / 2);
    }

    void UpdateJoystickAxisPosition()
    {
        double fabsPointerAxisX = Math.Abs(PointerAxisXPosition);
        double fabsMaxCircleX = Math.Abs(MaxCircleX);
        double fabsPointerAxisY = Math.Abs(PointerAxisYPosition);
        double fabsMaxCircleY = Math.Abs(MaxCircleY);

        // The pointer and the circle point share one direction. Inside the circle, each component
        // passes through; outside it, both snap to the circle point. So (30, 30) stays, while (90,
        // 90) becomes about (42.4, 42.4).
        JoystickAxisXPosition = fabsPointerAxisX < fabsMaxCircleX ? PointerAxisXPosition : MaxCircleX;
        JoystickAxisYPosition = fabsPointerAxisY < fabsMaxCircleY ? PointerAxisYPosition : MaxCircleY;
    }

    void UpdateScaled()
    {
        // Full scale equals the circle's radius, so the edge maps to 100: 100 * 30 / 60 = 50. The
        // value is clamped to the sbyte range before conversion, and the setter clamps it again.
        var fullScaleWidth = (JoystickAxisWidth - _pointer.WidthRequest) / 2;
        var rawX = Math.Round(100 * (JoystickAxisXPosition) / fullScaleWidth);
        ScaledX = rawX < sbyte.MinValue ? sbyte.MinValue : rawX > sbyte.MaxValue ? sbyte.MaxValue : Convert.ToSByte(rawX);

        var fullScaleHeight = (JoystickAxisHeight - _pointer.HeightRequest) / 2;
        var rawY = Math.Round(100 * (JoystickAxisYPosition) / fullScaleHeight);
        ScaledY = rawY < sbyte.MinValue ? sbyte.MinValue : rawY > sbyte.MaxValue ? sbyte.MaxValue : Convert.ToSByte(rawY);

        // Runs on every update even when the scaled values are unchanged, passing them as a Point.
        // CanExecute is not checked.
        PointerChanged?.Execute(new Point((double)ScaledX, (double)ScaledY));
    }
}
