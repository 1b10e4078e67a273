using Common.Tools;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineSensorReading.AngleSensors
{
    /// <summary>
    /// The auger pivot sensor; it adds the pivot's minimum stop and home position (percent) and
    /// whether the pivot moves up with fold and unfold.
    /// </summary>
    public class PivotAngleSensorModel : BaseAngleSensor
    {
        private double _minStop;
        private double _home;
        private bool _autoUp;

        public PivotAngleSensorModel(IFormsDevice device) : base(device, AngleSensor.Pivot)
        {
        }

        public double MinStop { get => _minStop; internal set => Set(ref _minStop, value); }
        public double Home { get => _home; internal set => Set(ref _home, value); }
        public bool AutoUp { get => _autoUp; internal set => Set(ref _autoUp, value); }
    }
}
