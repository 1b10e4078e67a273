/*
 * Weight or volume units; None is the last value, 2, so default is Weight.
 */
namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Temporary
    /// </summary>
    public enum UnitType
    {
        Weight,
        Volume,
        None
    };
}
