using Common.Tools;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineSensorReading.AngleSensors
{
    /// <summary>
    /// The spout Z sensor; it adds the spout's X-axis maximum and home output duty cycles
    /// (percent). Its hardstops are the base's MinHardstopAngle and MaxHardstopAngle.
    /// </summary>
    public class SpoutZAngleSensorModel : BaseAngleSensor
    {
        private double _xMaxOutputDutyCycle;
        private double _homeOutputDutyCycle;

        public SpoutZAngleSensorModel(IFormsDevice device) : base(device, AngleSensor.SpoutZ)
        {
        }

        public double XMaxOutputDutyCycle { get => _xMaxOutputDutyCycle; internal set => Set(ref _xMaxOutputDutyCycle, value); }
        public double HomeOutputDutyCycle { get => _homeOutputDutyCycle; internal set => Set(ref _homeOutputDutyCycle, value); }
    }
}
