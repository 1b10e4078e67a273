// Stand-in for the CommunityToolkit.Maui package (not served here): namespaces that 002 and 003
// import with using lines while calling nothing in them, each held by one of the package's types.
namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class PopupExtensions
    {
    }
}

namespace CommunityToolkit.Maui.Services
{
    public class PopupService
    {
    }
}
