// Stand-in for the CommunityToolkit.Maui package (not served here): EventToCommandBehavior (plain
// and generic) and StatusBarBehavior, as the XAML and GeneralSettingsPage use them.
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>Runs Command when the attached view raises the event named EventName.</summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

    private EventInfo _event;
    private Delegate _handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        // A behavior has no parent to take a binding context from: without one of its own it
        // follows the view it is attached to.
        if (!IsSet(BindingContextProperty))
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
        _event = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"EventToCommandBehavior: no event {EventName} on {bindable.GetType().Name}", nameof(EventName));
        _handler = typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.Instance | BindingFlags.NonPublic)!
            .CreateDelegate(_event.EventHandlerType!, this);
        _event.AddEventHandler(bindable, _handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        _event?.RemoveEventHandler(bindable, _handler);
        base.OnDetachingFrom(bindable);
    }

    protected virtual object ResolveParameter(object eventArgs) => CommandParameter;

    private void OnTriggerHandled(object sender, object eventArgs)
    {
        // Without a platform MAUI raises Loaded as soon as a view has a window, even inside the window's
        // constructor; a phone raises it once the window is listed and has its handler: wait for that.
        if (sender is VisualElement { Window: { Handler: null } window })
        {
            EventHandler handled = null;
            handled = (_, _) => { window.HandlerChanged -= handled; Dispatcher.Dispatch(() => OnTriggerHandled(sender, eventArgs)); };
            window.HandlerChanged += handled;
            return;
        }
        var parameter = ResolveParameter(eventArgs);
        if (Command?.CanExecute(parameter) == true)
            Command.Execute(parameter);
    }
}

/// <summary>Passes the event's arguments to the command when no CommandParameter is set.</summary>
public class EventToCommandBehavior<TType> : EventToCommandBehavior
{
    protected override object ResolveParameter(object eventArgs) => CommandParameter ?? (eventArgs is TType args ? args : default);
}

/// <summary>Holds the status bar colour the page asks for; there is no status bar to paint here.</summary>
public class StatusBarBehavior : Behavior<Page>
{
    public static readonly BindableProperty StatusBarColorProperty =
        BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

    public Color StatusBarColor
    {
        get => (Color)GetValue(StatusBarColorProperty);
        set => SetValue(StatusBarColorProperty, value);
    }
}
