namespace TormeVan.Farm.FarmObjects.ImportObjects
{
    // The client, farm and field tree read from an import file, each level keyed by name.

    public class ImportClient
    {
        public ImportClient(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Dictionary<string, ImportFarm> Children { get; } = new();
    }

    public class ImportFarm
    {
        public ImportFarm(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Dictionary<string, ImportField> Children { get; } = new();
    }

    public class ImportField
    {
        public ImportField(string name, double area)
        {
            Name = name;
            Area = area;
        }

        public string Name { get; }

        /// <summary>
        /// Acres.
        /// </summary>
        public double Area { get; }
    }
}
