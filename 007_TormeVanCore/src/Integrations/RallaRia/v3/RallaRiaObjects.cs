using System.Text.Json.Serialization;

namespace TormeVan.Core.Integrations.RallaRia.v3;

// What the agricultural cloud service's API (v3) returns, as read by RallaRiaImportProvider: each
// resource has its id, name and links (rel, uri) to related resources; a paged list has its
// values and a link to the next page.

public class Link
{
    [JsonPropertyName("rel")] public string Rel { get; set; }
    [JsonPropertyName("uri")] public string Uri { get; set; }
}

public class Resource
{
    [JsonPropertyName("id")] public string Id { get; set; }
    [JsonPropertyName("name")] public string Name { get; set; }
    [JsonPropertyName("links")] public List<Link> Links { get; set; } = new();

    /// <summary>The link of a relation (compared as the API writes it: camel case).</summary>
    public string LinkTo(LinkRel rel) => Links?.FirstOrDefault(l => string.Equals(l.Rel, rel.ToString(), StringComparison.OrdinalIgnoreCase))?.Uri;
}

public class Page<T> : Resource
{
    [JsonPropertyName("values")] public List<T> Values { get; set; } = new();
}

public class Organization : Resource
{
}

public class Client : Resource
{
}

public class Farm : Resource
{
    public Client Client { get; set; }
}

public class Field : Resource
{
    public Farm Farm { get; set; }
}
