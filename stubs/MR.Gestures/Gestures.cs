// Stand-in for the MR.Gestures package (not served here): ConfigureMRGestures, the event args the
// apps' handlers take, and the raising logic. A phone's touch system calls OnDown/OnUp on the
// gesture-aware views; here the host does, for what a person typed.
using System.Windows.Input;
using MR.Gestures.Maui;

namespace MR.Gestures
{
    public static class MauiAppBuilderExtensions
    {
        /// <summary>On a phone this registers the gesture handlers; without handlers there is nothing to add.</summary>
        public static MauiAppBuilder ConfigureMRGestures(this MauiAppBuilder builder) => builder;
    }

    public class DownUpEventArgs(Point center) : EventArgs
    {
        /// <summary>Where the finger is, in the view's coordinates.</summary>
        public Point Center { get; } = center;
    }

    public class PanEventArgs(Point center) : EventArgs
    {
        public Point Center { get; } = center;
    }

    /// <summary>The package's base for gesture-aware elements (002 names it in a using alias).</summary>
    public class GestureElement : Element
    {
    }
}

namespace MR.Gestures.Maui
{
    public static class Touch
    {
        internal static BindableProperty CommandProperty<TView>(string name) => BindableProperty.Create(name, typeof(ICommand), typeof(TView));

        /// <summary>
        /// Delivers a gesture to an enabled view: the event first, then the command with the event
        /// args as its parameter. A disabled view gets no touches, as on a phone.
        /// </summary>
        public static void Raise(VisualElement view, EventHandler<DownUpEventArgs> handler, ICommand command, DownUpEventArgs args)
        {
            if (!view.IsEnabled)
                return;
            handler?.Invoke(view, args);
            if (command?.CanExecute(args) == true)
                command.Execute(args);
        }
    }
}
