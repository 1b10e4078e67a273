namespace Stubs.Tests;

public class MessagingCenterTests
{
    [Fact]
    public void Send_ReachesSubscriberUntilUnsubscribed()
    {
        IMessagingCenter center = new MessagingCenter();
        var subscriber = new object();
        var received = new List<int>();
        center.Subscribe<string, int>(subscriber, "weight", (_, value) => received.Add(value));

        center.Send("cart", "weight", 5);
        center.Send("cart", "other", 6);
        center.Unsubscribe<string, int>(subscriber, "weight");
        center.Send("cart", "weight", 7);

        Assert.Equal([5], received);
    }

    [Fact]
    public void Send_SkipsSubscriptionForAnotherSource()
    {
        IMessagingCenter center = new MessagingCenter();
        var calls = 0;
        center.Subscribe<string>(new object(), "connected", _ => calls++, source: "cart A");

        center.Send("cart B", "connected");
        center.Send("cart A", "connected");

        Assert.Equal(1, calls);
    }
}
