namespace TormeVan.Core.Integrations.Csv;

// A field read from an import file, with the farm and client it belongs to.

public class Client
{
    public string Name { get; set; }
}

public class Farm
{
    public string Name { get; set; }

    public Client Client { get; set; }
}

public class Field
{
    public string Name { get; set; }

    /// <summary>
    /// Acres.
    /// </summary>
    public double Acres { get; set; }

    public Farm Farm { get; set; }
}
