using System.Runtime.InteropServices;

namespace TormeVan.Parameters.MachineHours;

/// <summary>
/// The three hour counters in tenths of an hour, as the stored parameters Powered Machine Hours
/// (1017), Machine Travel Hours (1026) and Auger Operating Hours (1027) keep them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MachineHoursRawReadings
{
    public uint PoweredHours10ths;
    public uint TraveledHours10ths;
    public uint AugerHours10ths;
}
