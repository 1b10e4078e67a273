// Stand-in for the CommunityToolkit.Maui package (not served here): UseMauiCommunityToolkit, and the
// XmlnsDefinitions that map the toolkit's XAML namespace onto this assembly's namespaces.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>On a phone this registers the toolkit's platform handlers; without handlers there is nothing to add.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
