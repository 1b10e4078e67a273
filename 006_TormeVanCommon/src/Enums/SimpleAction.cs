namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Byte-backed; ADD is 0 and is the default.
    /// </summary>
    public enum SimpleAction : byte
    {
        ADD,
        DELETE,
        EDIT,
        ASSIGN_NEW_ID
    };
}
