using TormeVan.Parameters.Common;

namespace TormeVan.Core.Communication
{
    /// <summary>
    /// The parameters whose set results the result listener passes on, by the ids the controller
    /// answers with.
    /// </summary>
    public enum ParameterResultIds
    {
        HighGateMasterModeControl = ParameterId.MODE_REFRESH,
        AutomaticControlsDisabled = ParameterId.AUTO_CONTROL_DISABLE_WRITE,
        REVERSE_FoldSensor = ParameterId.AUGER_FOLD_REVERSE_SETTING,
        REVERSE_GateSensor = ParameterId.AUGER_GATE_REVERSE_SETTING,
        REVERSE_PivotSensor = ParameterId.AUGER_PIVOT_REVERSE_SETTING,
        REVERSE_SpoutZSensor = ParameterId.AUGER_SPOUT_Z_REVERSE_SETTING,
        SpoutZMinHardstop = ParameterId.AUGER_SPOUTZ_HSTOP_MIN_ANGLE,
        SpoutZMaxHardstop = ParameterId.AUGER_SPOUTZ_HSTOP_MAX_ANGLE,
        AngleCal = ParameterId.MACHINE_CONTROL,
    }
}
