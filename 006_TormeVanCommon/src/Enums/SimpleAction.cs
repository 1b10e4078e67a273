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
        ASSIGN_NEW_ID,
        /// <summary>
        /// Makes the entry the active one; shown like an add.
        /// </summary>
        SetActive,

        // Other names the callers use for the same actions.
        Add = ADD,
        Added = ADD,
        Delete = DELETE,
        Removed = DELETE,
        Edit = EDIT,
        Edited = EDIT,
        Modify = EDIT,
        Update = EDIT,
        AssignNewId = ASSIGN_NEW_ID,
    };
}
