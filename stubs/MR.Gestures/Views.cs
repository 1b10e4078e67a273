// Stand-in for the MR.Gestures package (not served here): the gesture-aware views the apps use
// (ContentView and ImageButton with Down/Up/DoubleTapped commands, Image with Down/Up events,
// AbsoluteLayout with Down/Up/Panning events). Touches arrive through OnDown/OnUp/OnPanning, which the
// host calls; nothing here raises DoubleTapped, as the host has no such touch.
using System.Windows.Input;
using MR.Gestures.Maui;

namespace MR.Gestures;

public class ContentView : Microsoft.Maui.Controls.ContentView
{
    public static readonly BindableProperty DownCommandProperty = Touch.CommandProperty<ContentView>(nameof(DownCommand));
    public static readonly BindableProperty UpCommandProperty = Touch.CommandProperty<ContentView>(nameof(UpCommand));
    public static readonly BindableProperty DoubleTappedCommandProperty = Touch.CommandProperty<ContentView>(nameof(DoubleTappedCommand));

    public ICommand DownCommand { get => (ICommand)GetValue(DownCommandProperty); set => SetValue(DownCommandProperty, value); }
    public ICommand UpCommand { get => (ICommand)GetValue(UpCommandProperty); set => SetValue(UpCommandProperty, value); }
    public ICommand DoubleTappedCommand { get => (ICommand)GetValue(DoubleTappedCommandProperty); set => SetValue(DoubleTappedCommandProperty, value); }

    public void OnDown(DownUpEventArgs e) => Touch.Raise(this, null, DownCommand, e);
    public void OnUp(DownUpEventArgs e) => Touch.Raise(this, null, UpCommand, e);
}

public class ImageButton : Microsoft.Maui.Controls.ImageButton
{
    public static readonly BindableProperty DownCommandProperty = Touch.CommandProperty<ImageButton>(nameof(DownCommand));
    public static readonly BindableProperty UpCommandProperty = Touch.CommandProperty<ImageButton>(nameof(UpCommand));
    public static readonly BindableProperty DoubleTappedCommandProperty = Touch.CommandProperty<ImageButton>(nameof(DoubleTappedCommand));

    public ICommand DownCommand { get => (ICommand)GetValue(DownCommandProperty); set => SetValue(DownCommandProperty, value); }
    public ICommand UpCommand { get => (ICommand)GetValue(UpCommandProperty); set => SetValue(UpCommandProperty, value); }
    public ICommand DoubleTappedCommand { get => (ICommand)GetValue(DoubleTappedCommandProperty); set => SetValue(DoubleTappedCommandProperty, value); }

    public void OnDown(DownUpEventArgs e) => Touch.Raise(this, null, DownCommand, e);
    public void OnUp(DownUpEventArgs e) => Touch.Raise(this, null, UpCommand, e);
}

public class Image : Microsoft.Maui.Controls.Image
{
    public event EventHandler<DownUpEventArgs> Down;
    public event EventHandler<DownUpEventArgs> Up;

    public void OnDown(DownUpEventArgs e) => Touch.Raise(this, Down, null, e);
    public void OnUp(DownUpEventArgs e) => Touch.Raise(this, Up, null, e);
}

public class AbsoluteLayout : Microsoft.Maui.Controls.AbsoluteLayout
{
    public event EventHandler<DownUpEventArgs> Down;
    public event EventHandler<DownUpEventArgs> Up;
    public event EventHandler<PanEventArgs> Panning;

    public void OnDown(DownUpEventArgs e) => Touch.Raise(this, Down, null, e);
    public void OnUp(DownUpEventArgs e) => Touch.Raise(this, Up, null, e);

    /// <summary>A finger that moves while down: Center is where it is now, in the view's coordinates.</summary>
    public void OnPanning(PanEventArgs e)
    {
        if (IsEnabled)
            Panning?.Invoke(this, e);
    }
}
