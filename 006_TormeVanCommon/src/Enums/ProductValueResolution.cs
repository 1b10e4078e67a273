/*
 * Each resolution's numeric value is its step size, from 1 to 100.
 */
namespace TormeVan.Common.Enums
{
    public enum ProductValueResolution
    {
        One = 1,
        Ten = 10,
        Twenty = 20,
        Fifty = 50,
        Hundred = 100
    };
}
