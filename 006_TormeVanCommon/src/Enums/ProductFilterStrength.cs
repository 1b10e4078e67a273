/*
 * Each strength's value falls as the strength rises: None is 1000, Leaden 50.
 */
namespace TormeVan.Common.Enums
{
    public enum ProductFilterStrength
    {
        None =      1000,
        Light =     400,
        Moderate =  100,
        Heavy =     75,
        Leaden =    50
    };
}
