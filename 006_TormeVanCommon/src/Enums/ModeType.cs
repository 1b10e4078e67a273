namespace TormeVan.Common.Enums
{
    public enum ModeType
    {
        /// <summary>
        /// Unconnected is 0, so a default ModeType means no connection.
        /// </summary>
        Unconnected, Master, Monitor,
        // Names the core's mode manager uses.
        MasterMode = Master,
        Connected = Monitor,
        View = Monitor,
        Disconnected = Unconnected
    }
}
