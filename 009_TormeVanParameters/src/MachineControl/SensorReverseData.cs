/*
 * Pairs an angle sensor with its reversed flag for SendReverseSetting; unlike
 * AngleCalibrationData, it has no packing attribute.
 */
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineControl;

public struct SensorReverseData
{
    public AngleSensor Sensor;
    public bool SensorReversed;
}
