/*
 * Declares the manual control container. For pitch, tine and both wheels it offers settable
 * increase and decrease flags, a speed and a confirm position, alongside read-only command and
 * PID-target-reached values. Down pressure is driven by a reverse flag, a percent and a confirm
 * position, and it reports its own DownPressureOutputCommand and a model position. The latch takes
 * an open flag and a duty cycle.
 */
namespace Velmezo.SD7.Parameters.ManualControlParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;
    using Velmezo.SD7.Parameters.Enums;

    public interface IManualControlParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        bool DownPressureReverseOutputValue { get; set; }

        decimal DownPressureManualControlPercentValue { get; set; }

        /// <summary>
        /// Down pressure reports a DownPressureOutputCommand, whereas pitch and the wheels report
        /// an OutputCommand.
        /// </summary>
        ManualConfirmPosition DownPressureManualConfirmValue { get; set; }

        DownPressureOutputCommand DownPressureOutputCommandValue { get; }

        decimal DownPressureModelPositionValue { get; }

        /// <summary>
        /// Increase and decrease are separate settable flags, and nothing in this contract stops
        /// both from being true at the same time.
        /// </summary>
        bool PitchManualIncreaseValue { get; set; }

        bool PitchManualDecreaseValue { get; set; }

        decimal PitchManualSpeedValue { get; set; }

        ManualConfirmPosition PitchManualConfirmValue { get; set; }

        OutputCommand PitchOutputCommandValue { get; }

        bool PitchPidTargetReachedValue { get; }

        bool TineManualIncreaseValue { get; set; }

        bool TineManualDecreaseValue { get; set; }

        decimal TineManualSpeedValue { get; set; }

        ManualConfirmPosition TineManualConfirmValue { get; set; }

        bool TinePidTargetReachedValue { get; }

        /// <summary>
        /// Tine has a phasing flag but no output command member here; its command is exposed on the
        /// main container.
        /// </summary>
        bool TineStartPhasingValue { get; set; }

        bool LeftWheelManualIncreaseValue { get; set; }

        bool LeftWheelManualDecreaseValue { get; set; }

        decimal LeftWheelManualSpeedValue { get; set; }

        ManualConfirmPosition LeftWheelManualConfirmValue { get; set; }

        OutputCommand LeftWheelOutputCommandValue { get; }

        bool LeftWheelPidTargetReachedValue { get; }

        bool RightWheelManualIncreaseValue { get; set; }

        bool RightWheelManualDecreaseValue { get; set; }

        decimal RightWheelManualSpeedValue { get; set; }

        ManualConfirmPosition RightWheelManualConfirmValue { get; set; }

        OutputCommand RightWheelOutputCommandValue { get; }

        bool RightWheelPidTargetReachedValue { get; }

        bool LatchManualOpenValue { get; set; }

        decimal LatchDutyCycleValue { get; set; }

        LatchOutputCommand LatchOutputCommandValue { get; }

        /// <summary>
        /// This connection flag can be set, not only read.
        /// </summary>
        bool VTConnectedValue { get; set; }
    }
}
