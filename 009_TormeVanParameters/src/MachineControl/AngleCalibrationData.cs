/*
 * A packed record of a sensor plus its stored, minimum and maximum angles, each as an unsigned
 * 16-bit value, for SendAngleCalibration.
 */
using TormeVan.Common.Enums;
using System.Runtime.InteropServices;

namespace TormeVan.Parameters.MachineControl;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AngleCalibrationData
{
    public AngleSensor Sensor;
    public ushort StoredAngle;
    public ushort MinAngle;
    public ushort MaxAngle;
}
