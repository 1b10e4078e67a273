/*
 * Speed units, kph as 0 and mph as 1.
 */
namespace TormeVan.Common.Enums
{
    public enum SpeedUnit
    {
        kph,
        mph
    }
}
