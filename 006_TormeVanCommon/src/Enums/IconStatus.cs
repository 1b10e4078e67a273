namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Gray is the default value (0), so an unset status reads as Gray.
    /// </summary>
    public enum IconStatus
    {
        Gray,
        Green,
        Red
    }
}
