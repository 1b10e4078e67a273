/*
 * Polling parameter container for tracking unload weight. It exposes the weight-change state and
 * unload event mode, filtered, sample and threshold weights, unload start, end and total weights
 * with their times, cartload totals, a target flag, four alarm flags and two gate-close flags.
 * Every property has an Updated event of the same type. SpeedDeterminedCloseEnabled is paired by
 * name with SpeedGateCloseEnabledUpdated and ToggleSpeedGateCloseEnabled. RefreshWeightReadings
 * and the two toggles are the only methods.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.UnloadWeightChange
{
    public interface IUnloadWeightChangeParameter : IPollingParameterContainer
    {
        WeightChangeState WeightChangeState { get; }
        UnloadEventMode UnloadEventMode { get; }
        double FilteredWeight { get; }
        double TopThresholdWeight { get; }
        double UnloadStartWeight { get; }
        double UnloadEndWeight { get; }
        double WeightUnloading { get; }
        double UnloadTotalWeight { get; }
        double ResidualWeightEstimate { get; }
        double HighSample { get; }
        double LowSample { get; }
        double BottomThresholdWeight { get; }
        double CartloadTotalWeight { get; }
        double CartloadUnloadingWeight { get; }
        bool WeightTargetReached { get; }
        bool WeightAlarm1Reached { get; }
        bool WeightAlarm2Reached { get; }
        bool WeightAlarm3Reached { get; }
        bool WeightAlarm4Reached { get; }
        bool TargetGateCloseEnabled { get; }
        /// <summary>
        /// Its event and toggle use the SpeedGateClose name, so search for both names when changing
        /// this flag.
        /// </summary>
        bool SpeedDeterminedCloseEnabled { get; }

        DateTime UnloadStartDateTime { get; }
        DateTime UnloadEndDateTime { get; }

        void RefreshWeightReadings();
        /// <summary>
        /// Takes no value to set. A caller that needs a particular state must check
        /// TargetGateCloseEnabled, or its Updated event, after calling it.
        /// </summary>
        void ToggleTargetGateCloseEnabled();
        void ToggleSpeedGateCloseEnabled();

        /// <summary>
        /// Each event carries a value of the same type as its property, so a handler gets the value
        /// without calling the getter.
        /// </summary>
        event EventHandler<WeightChangeState> WeightChangeStateUpdated;
        event EventHandler<UnloadEventMode> UnloadEventModeUpdated;
        event EventHandler<bool> TargetGateCloseEnabledUpdated;
        event EventHandler<bool> SpeedGateCloseEnabledUpdated;
        event EventHandler<bool> WeightTargetReachedUpdated;
        event EventHandler<double> FilteredWeightUpdated;
        event EventHandler<double> TopThresholdWeightUpdated;
        event EventHandler<double> UnloadStartWeightUpdated;
        event EventHandler<double> UnloadEndWeightUpdated;
        event EventHandler<double> WeightUnloadingUpdated;
        event EventHandler<double> UnloadTotalWeightUpdated;
        event EventHandler<double> ResidualWeightEstimateUpdated;
        event EventHandler<double> HighSampleUpdated;
        event EventHandler<double> LowSampleUpdated;
        event EventHandler<double> BottomThresholdWeightUpdated;
        event EventHandler<double> CartloadTotalWeightUpdated;
        event EventHandler<double> CartloadUnloadingWeightUpdated;
        event EventHandler<bool> WeightAlarm1ReachedUpdated;
        event EventHandler<bool> WeightAlarm2ReachedUpdated;
        event EventHandler<bool> WeightAlarm3ReachedUpdated;
        event EventHandler<bool> WeightAlarm4ReachedUpdated;
        event EventHandler<DateTime> UnloadStartDateTimeUpdated;
        event EventHandler<DateTime> UnloadEndDateTimeUpdated;
    }
}
