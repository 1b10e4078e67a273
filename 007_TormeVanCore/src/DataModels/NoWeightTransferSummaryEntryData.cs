namespace TormeVan.Core.DataModels
{
    /// <summary>
    /// Custom class for transfer summaries without weights
    /// </summary>
    public class NoWeightTransferSummaryEntryData : TransferSummaryEntryData
    {
        public NoWeightTransferSummaryEntryData(string name) : base (name)
        {
            // Marks this entry as having no usable weight source, so summary code can handle it
            // apart from weighed transfers.
            ValidWeightSource = false;
        }


    }
}
