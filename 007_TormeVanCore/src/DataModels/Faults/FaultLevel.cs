namespace TormeVan.Core.DataModels.Faults
{
    /// <summary>
    /// Severity of a fault; Unknown comes first, so it is the default value.
    /// </summary>
    public enum FaultLevel
    {
        Unknown,
        OK,
        // The name the app's converters use for the same level.
        Ok = OK,
        Minor,
        Critical
    }
}
