/*
 * The three categories that weights are grouped under: fields, trucks and bins.
 */
namespace TormeVan.Core.Archives.Enums
{
    public enum WeightCategory
    {
        Fields,
        Trucks,
        Bins
    }
}
