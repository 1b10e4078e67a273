namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Manual Unload Control Inputs can be indirectly passed through the GUI
    /// </summary>
    public enum ManualUnloadControl
    {
        /// <summary>
        /// Null is 0 and Auto is 1; Manual takes 2, leaving 3 and 4 unused before ManualStart.
        /// </summary>
        Null = 0,
        Auto,

        // Don't edit, need to match hold_and_modify.c rejectReason enum
        Manual,
        /// <summary>
        /// The explicit 5 pins ManualStart and ManualEnd (6) independently of the members above.
        /// </summary>
        ManualStart = 5,
        ManualEnd,
    };
}
