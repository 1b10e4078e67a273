using Common.Tools;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineSensorReading.AngleSensors
{
    /// <summary>
    /// The auger fold sensor; it adds the fold's minimum output duty cycle (percent).
    /// </summary>
    public class FoldAngleSensorModel : BaseAngleSensor
    {
        private double _minOutputDutyCycle;

        public FoldAngleSensorModel(IFormsDevice device) : base(device, AngleSensor.Fold)
        {
        }

        public double MinOutputDutyCycle { get => _minOutputDutyCycle; internal set => Set(ref _minOutputDutyCycle, value); }
    }
}
