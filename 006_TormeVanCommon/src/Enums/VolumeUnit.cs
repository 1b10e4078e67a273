namespace TormeVan.Common.Enums
{
    /// <summary>
    /// bu is 0, so bushels is the default value.
    /// </summary>
    public enum VolumeUnit
    {
        bu, m3,

        // Other names the callers use for the same units.
        Bushels = bu, M3 = m3, Cubic = m3
    }
}
