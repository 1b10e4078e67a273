/*
 * Temperature units, Celsius (C, 0) and Fahrenheit (F, 1).
 */
namespace TormeVan.Common.Enums
{
    public enum TemperatureUnit { C, F }
}
