namespace RenviRio.Protocol
{
    public class SoftwareVersion
    {
        public ushort Major { get; set; }

        public ushort Minor { get; set; }

        public ushort Patch { get; set; }

        public ushort Build { get; set; }

        /// <summary>
        /// Name of the branch a firmware image was built from; empty for a release.
        /// </summary>
        public string Branch { get; set; } = string.Empty;

        public override string ToString() => $"{Major}.{Minor}.{Patch}.{Build}";
    }

    /// <summary>
    /// The controller hardware a device reports in its device information.
    /// </summary>
    public enum HardwarePlatForm : byte
    {
        Unknown = 0,
        Falcon = 1,
        FalconPlus = 2,
        VelmezoThrasher = 3,
        VelmezoThrasherPlus = 4,
        ProductionMerlin = 5,
    }
}
