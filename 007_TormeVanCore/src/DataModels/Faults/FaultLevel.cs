namespace TormeVan.Core.DataModels.Faults
{
    /// <summary>
    /// Severity of a fault; Unknown comes first, so it is the default value.
    /// </summary>
    public enum FaultLevel
    {
        Unknown,
        OK,
        Minor,
        Critical
    }
}
