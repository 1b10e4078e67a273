/*
 * Polling container with one model each for the fold, gate, pivot and SpoutZ sensors, plus a
 * collection of sensors as BaseAngleSensor and three ushort pulse and radius settings. It also has
 * a reset call and an event, both named for fresh read-only SpoutZ hardstop values.
 */
using System.Collections.ObjectModel;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineSensorReading;

public interface IMachineSensorReadingParameter : IPollingParameterContainer
{
    FoldAngleSensorModel Fold { get; }
    GateAngleSensorModel Gate { get; }
    PivotAngleSensorModel Pivot { get; }
    SpoutZAngleSensorModel SpoutZ { get; }
    ObservableCollection<BaseAngleSensor> Sensors { get; }

    ushort PTOShaftPPR { get; }
    ushort WheelSpeedPPR { get; }
    ushort WheelRadius { get;}

    void ResetFreshHardstopValues();
    event EventHandler<EventArgs> SpoutZMinMaxHardstopReadonlyValuesFresh;
}
