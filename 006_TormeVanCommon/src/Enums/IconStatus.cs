namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Gray is the default value (0), so an unset status reads as Gray.
    /// </summary>
    public enum IconStatus
    {
        Gray,
        Green,
        Red,

        // Other names the callers use for the same statuses.
        NotAvailable = Gray, NotApplicable = Gray, Minor = Gray,
        Available = Green, Good = Green, Ok = Green,
        Warning = Red, Error = Red, Bad = Red
    }
}
