namespace TormeVan.Core.DataModels
{
    /// <summary>
    /// One entry of a transfer summary, by name; its weight source is valid unless a subclass says not.
    /// </summary>
    public class TransferSummaryEntryData
    {
        public TransferSummaryEntryData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool ValidWeightSource { get; protected set; } = true;
    }

    /// <summary>
    /// The content of one tab of the field selection (client, farm or field).
    /// </summary>
    public class FieldSelectTabContentConfig
    {
    }
}
