/*
 * Weight units kg, lbs and t, numbered 0 to 2.
 */
namespace TormeVan.Common.Enums
{
    public enum WeightUnit { kg, lbs, t }
}
