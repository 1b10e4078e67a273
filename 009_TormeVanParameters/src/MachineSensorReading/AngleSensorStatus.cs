using System.Runtime.InteropServices;

namespace TormeVan.Parameters.MachineSensorReading;

// need byte packing, struct translated over to the application
// Layout for IMachineSensorReadingParameter
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AngleSensorStatus
{
    /// <summary>
    /// Error and Reversed are raw bytes; nonzero means set.
    /// </summary>
    public byte Error;
    public byte Reversed;
    public short SensorVoltage;
    public short AbsoluteAngle;
    public short CalibratedAngle;
    public short Position;
    public ushort MinAngle;
    public ushort MaxAngle;
    public ushort StoredAngle;
}
