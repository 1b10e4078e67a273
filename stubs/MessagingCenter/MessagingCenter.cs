// Stand-in for MAUI's MessagingCenter, which Microsoft.Maui.Controls 10 no longer makes public:
// Instance, Send, Subscribe and Unsubscribe. It sits in MAUI's namespace, where 003's plain
// `MessagingCenter.Instance` finds it (the internal original is not visible there).
namespace Microsoft.Maui.Controls;

public interface IMessagingCenter
{
    void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
    void Send<TSender>(TSender sender, string message) where TSender : class;
    void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
    void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
    void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
    void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
}

public class MessagingCenter : IMessagingCenter
{
    private sealed record Subscription(string Message, Type Sender, Type Args, object Subscriber, object Source, Action<object, object> Callback);

    private readonly List<Subscription> _subscriptions = [];

    public static IMessagingCenter Instance { get; } = new MessagingCenter();

    public void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        => Deliver(message, typeof(TSender), typeof(TArgs), sender, args);

    public void Send<TSender>(TSender sender, string message) where TSender : class
        => Deliver(message, typeof(TSender), null, sender, null);

    public void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        => Add(new Subscription(message, typeof(TSender), typeof(TArgs), subscriber, source, (s, a) => callback((TSender)s, (TArgs)a)));

    public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        => Add(new Subscription(message, typeof(TSender), null, subscriber, source, (s, _) => callback((TSender)s)));

    public void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

    public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        => Remove(subscriber, message, typeof(TSender), null);

    private void Add(Subscription subscription)
    {
        ArgumentNullException.ThrowIfNull(subscription.Subscriber);
        lock (_subscriptions) _subscriptions.Add(subscription);
    }

    private void Remove(object subscriber, string message, Type sender, Type args)
    {
        lock (_subscriptions)
            _subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
    }

    /// <summary>
    /// Calls every subscription to this message with these sender and argument types whose source
    /// is unset or is the sender. One unsubscribed by an earlier callback is not called.
    /// </summary>
    private void Deliver(string message, Type sender, Type args, object source, object value)
    {
        ArgumentNullException.ThrowIfNull(source);
        Subscription[] matches;
        lock (_subscriptions)
            matches = _subscriptions.Where(s => s.Message == message && s.Sender == sender && s.Args == args && (s.Source == null || s.Source == source)).ToArray();
        foreach (var match in matches)
        {
            bool stillSubscribed;
            lock (_subscriptions) stillSubscribed = _subscriptions.Contains(match);
            if (stillSubscribed)
                match.Callback(source, value);
        }
    }
}
