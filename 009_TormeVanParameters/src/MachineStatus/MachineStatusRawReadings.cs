/*
 * A packed status layout with no padding, where the field order fixes every byte offset. Adding,
 * removing or reordering a field shifts all the offsets after it. The enum fields take the width
 * of their underlying types. The flags are stored as single bytes rather than bool.
 */
using System.Runtime.InteropServices;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineStatus;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MachineStatusRawReadings
{
    public uint OdometerReadingKm;
    public ushort WheelSpeedKph;
    public ushort PtoSpeed;
    public byte GpsOnlineStatus;
    public HarnessLayout HarnessLayout;
    public NandTestResult NandTestResult;
    public MasterDataInitializeState MasterDataInitializeState;
    public ControllerRestoreState RestoreFilesPushedState;
    public byte WheelDirectionIsForward;
    /// <summary>
    /// With Pack=1 this uint sits straight after the one-byte WheelDirectionIsForward field, with
    /// no alignment gap.
    /// </summary>
    public uint WheelDirectionFiltered;
    public byte WheelDirectionRaw;
    public SteerLockMode SteerLockMode;
    public SteerLockSmState SteerLockSmState;
    public byte AutoFoldFail;
    public byte MoistureSensorOnlineStatus;
}
