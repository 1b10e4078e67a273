/*
 * Declares the main-screen container: read-only live values for down pressure, pitch, tine angle
 * and tine command, along with settable steering, fold target, step size, timer reset and serial
 * number. An event reports a serial that has not been set.
 */
namespace Velmezo.SD7.Parameters.MainParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;
    using Velmezo.SD7.Parameters.Enums;

    public interface IMainParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        decimal DownPressureValue { get; }

        decimal PitchValue { get; }

        decimal TineAngleValue { get; }

        OutputCommand TineOutputCommandValue { get; }

        decimal SteeringValue { get; set; }

        /// <summary>
        /// The target can be written, but the current state is read-only, and either one may hold
        /// Unknown (-1).
        /// </summary>
        FoldState TargetFoldState { get; set; }

        FoldState CurrentFoldState { get; }

        bool SteeringModeEnabled { get; set; }

        decimal MaxSteerRangeValue { get; set; }

        /// <summary>
        /// The minimum steer range has no setter, unlike the maximum above it.
        /// </summary>
        decimal MinSteerRangeValue { get; }

        bool InverseSteeringValue { get; set; }

        decimal PresetStepSizeValue { get; set; }

        bool ResetTimersValue { get; set; }

        string SerialNumberValue { get; set; }

        event EventHandler<EventArgs>? HarrowSerialHasNotBeenSet;
    }
}
