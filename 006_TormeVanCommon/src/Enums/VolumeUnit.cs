/*
 * Volume units, bushels (bu, 0) and cubic metres (m3, 1).
 */
namespace TormeVan.Common.Enums
{
    public enum VolumeUnit { bu, m3 }
}
