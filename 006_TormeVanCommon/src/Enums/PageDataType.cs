namespace TormeVan.Common.Enums
{
    public enum PageDataType
    {
        /// <summary>
        /// Current is 0 and is the default value.
        /// </summary>
        Current,
        Archive,
        // The names the cloud transformation service gives the connected controller's data.
        ConnectedHmii = Current,
        Hmii = Current
    }
}
