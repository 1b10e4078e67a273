// Stand-in for MAUI's MessagingCenter, which Microsoft.Maui.Controls 10 no longer makes public:
// Instance, which 003 registers as a service. Nothing in the apps resolves it, sends or subscribes,
// so it carries no members. It sits in MAUI's namespace, where 003's plain `MessagingCenter.Instance`
// finds it (the internal original is not visible there).
namespace Microsoft.Maui.Controls;

public interface IMessagingCenter
{
}

public class MessagingCenter : IMessagingCenter
{
    public static IMessagingCenter Instance { get; } = new MessagingCenter();
}
