/*
 * Pairs a name with a URL; both are set only by the constructor.
 */
namespace TormeVan.Maui.Features.About.Models;

public class License
{
    public string Name { get; private set; }
    public string Url { get; private set; }

    public License(string name, string url)
    {
        Name = name;
        Url = url;
    }
}
