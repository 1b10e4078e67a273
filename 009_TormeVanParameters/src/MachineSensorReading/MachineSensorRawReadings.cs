/*
 * Four AngleSensorStatus blocks packed back to back as fold, gate, pivot and SpoutZ. Each block is
 * 16 bytes, so the whole struct is 64.
 */
using System.Runtime.InteropServices;

namespace TormeVan.Parameters.MachineSensorReading;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MachineSensorRawReadings
{
    public AngleSensorStatus Fold;
    public AngleSensorStatus Gate;
    public AngleSensorStatus Pivot;
    public AngleSensorStatus SpoutZ;
}
