using Common.Tools;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineSensorReading.AngleSensors
{
    /// <summary>
    /// The auger gate sensor; it adds the gate's maximum opening (percent).
    /// </summary>
    public class GateAngleSensorModel : BaseAngleSensor
    {
        private double _maxOpen;

        public GateAngleSensorModel(IFormsDevice device) : base(device, AngleSensor.Gate)
        {
        }

        public double MaxOpen { get => _maxOpen; internal set => Set(ref _maxOpen, value); }
    }
}
