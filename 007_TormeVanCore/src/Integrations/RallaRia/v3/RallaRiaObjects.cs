namespace TormeVan.Core.Integrations.RallaRia.v3;

// What the agricultural cloud service's API (v3) returns for an organization and a field, as
// read by RallaRiaImportProvider.

public class Organization
{
    public string Id { get; set; }

    public string Name { get; set; }
}

public class Field
{
    public string Id { get; set; }

    public string Name { get; set; }
}
