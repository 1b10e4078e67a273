namespace TormeVan.Common.Enums
{
    /// <summary>
    /// An enum to describe all possible section types: Source or Destination
    /// </summary>
    public enum TransferSummarySectionType
    {
        /// <summary>
        /// Source is 0 and Destination is 1.
        /// </summary>
        Source,
        Destination
    }
}
