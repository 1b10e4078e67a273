namespace TormeVan.Common.Enums
{
    public enum ModeType
    {
        /// <summary>
        /// Unconnected is 0, so a default ModeType means no connection.
        /// </summary>
        Unconnected, Master, Monitor
    }
}
