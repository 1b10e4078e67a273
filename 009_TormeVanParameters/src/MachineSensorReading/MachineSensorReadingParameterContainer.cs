/*
 * Turns polled controller parameters into the four angle sensor models and three wheel and PTO
 * values. The constructor puts the raw sensor reading and every numeric parameter into Parameters
 * and subscribes to each one's ValueUpdated, so each new value is scaled and written to its sensor
 * property. Most values arrive in tenths and are multiplied by 0.1. The X and Z maximum duty
 * cycles pass through unscaled, the PPR and radius values are cast to ushort, and the auto-up flag
 * is any non-zero value. ResetFreshHardstopValues asks for both spout Z hardstops again, and
 * SpoutZMinMaxHardstopReadonlyValuesFresh is raised once both report fresh.
 */
using System.Collections.ObjectModel;
using Common.Tools;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineSensorReading
{
    /// <summary>
    /// The four angle sensors from the sensor reading at 1503, with the read-only copies of the
    /// auger limits and duty cycles (tenths of a percent or degree, the X and Z maximum duty cycles
    /// in whole percent) and the wheel and PTO settings; polled at high priority.
    /// </summary>
    internal class MachineSensorReadingParameterContainer : ParameterContainer, IMachineSensorReadingParameter
    {
        /// <summary>
        /// Scale for wire integers given in tenths: a raw 455 becomes 45.5.
        /// </summary>
        private const double TENTHS = 0.1;
        /// <summary>
        /// Both hardstops are kept as fields so ResetFreshHardstopValues and OnHardstopFresh can
        /// reach them after construction.
        /// </summary>
        private readonly RefreshableNumericParameter _spoutZHardstopMin;
        private readonly RefreshableNumericParameter _spoutZHardstopMax;
        private ushort _ptoShaftPpr;
        private ushort _wheelSpeedPpr;
        private ushort _wheelRadius;

        /// <summary>
        /// Raised synchronously from OnHardstopFresh, on whichever thread raised the hardstop
        /// parameter's FreshValueReceived.
        /// </summary>
        public event EventHandler<EventArgs> SpoutZMinMaxHardstopReadonlyValuesFresh;

        public MachineSensorReadingParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection,
            MachineSensorReadingParameter machineSensorReadingParameter,
            RefreshableNumericParameter spoutZHardstopMin, RefreshableNumericParameter spoutZHardstopMax,
            NumericParameter gateMaxDutyCycle, NumericParameter maxGateOpen, NumericParameter pivotMinStop,
            NumericParameter pivotHome, NumericParameter pivotMaxDutyCycle, NumericParameter pivotAutoUp,
            NumericParameter xMaxDutyCycle, NumericParameter zMaxDutyCycle, NumericParameter foldMinDutyCycle,
            NumericParameter foldMaxDutyCycle, NumericParameter spoutZHomeDutyCycle, NumericParameter wheelSpeedPpr,
            NumericParameter ptoSpeedPpr, NumericParameter wheelRadius) : base(device, deviceConnection, PollingPriority.High)
        {
            Fold = new FoldAngleSensorModel(device);
            Gate = new GateAngleSensorModel(device);
            Pivot = new PivotAngleSensorModel(device);
            SpoutZ = new SpoutZAngleSensorModel(device);
            // The collection holds the same instances as the four properties, so an update made
            // through either one shows in both.
            Sensors = new ObservableCollection<BaseAngleSensor> { Fold, Gate, Pivot, SpoutZ };
            _spoutZHardstopMin = spoutZHardstopMin;
            _spoutZHardstopMax = spoutZHardstopMax;
            // The raw reading is the first entry in Parameters, and OnValue appends the numeric
            // ones in the order of the calls below.
            Parameters.Add(machineSensorReadingParameter);

            machineSensorReadingParameter.ValueUpdated += (_, _) =>
            {
                // Each sensor is updated from its own part of the same RawReadings snapshot, which
                // is read once per update.
                var readings = machineSensorReadingParameter.RawReadings;
                Fold.Update(readings.Fold);
                Gate.Update(readings.Gate);
                Pivot.Update(readings.Pivot);
                SpoutZ.Update(readings.SpoutZ);
            };
            // Example: a hardstop of 150 on the wire sets MinHardstopAngle to 15.0.
            OnValue(spoutZHardstopMin, v => SpoutZ.MinHardstopAngle = TENTHS * v);
            OnValue(spoutZHardstopMax, v => SpoutZ.MaxHardstopAngle = TENTHS * v);
            OnValue(gateMaxDutyCycle, v => Gate.MaxOutputDutyCycle = TENTHS * v);
            OnValue(maxGateOpen, v => Gate.MaxOpen = TENTHS * v);
            OnValue(pivotMinStop, v => Pivot.MinStop = TENTHS * v);
            OnValue(pivotHome, v => Pivot.Home = TENTHS * v);
            OnValue(pivotMaxDutyCycle, v => Pivot.MaxOutputDutyCycle = TENTHS * v);
            // Any non-zero value turns AutoUp on, and 0 turns it off.
            OnValue(pivotAutoUp, v => Pivot.AutoUp = v != 0);
            // These two maximum duty cycles arrive in whole percent and are not scaled, so 80
            // stays 80.
            OnValue(xMaxDutyCycle, v => SpoutZ.XMaxOutputDutyCycle = v);
            OnValue(zMaxDutyCycle, v => SpoutZ.MaxOutputDutyCycle = v);
            OnValue(foldMinDutyCycle, v => Fold.MinOutputDutyCycle = TENTHS * v);
            OnValue(foldMaxDutyCycle, v => Fold.MaxOutputDutyCycle = TENTHS * v);
            OnValue(spoutZHomeDutyCycle, v => SpoutZ.HomeOutputDutyCycle = TENTHS * v);
            // The cast to ushort drops any fraction, so 60.0 becomes 60.
            OnValue(wheelSpeedPpr, v => WheelSpeedPPR = (ushort)v);
            OnValue(ptoSpeedPpr, v => PTOShaftPPR = (ushort)v);
            OnValue(wheelRadius, v => WheelRadius = (ushort)v);
            // Both hardstops fresh again after ResetFreshHardstopValues: the pages read them.
            spoutZHardstopMin.FreshValueReceived += OnHardstopFresh;
            spoutZHardstopMax.FreshValueReceived += OnHardstopFresh;

            RequestUpdate = true;
            ContainerType = ContainerId.MachineSensors;
        }

        public FoldAngleSensorModel Fold { get; }
        public GateAngleSensorModel Gate { get; }
        public PivotAngleSensorModel Pivot { get; }
        public SpoutZAngleSensorModel SpoutZ { get; }
        public ObservableCollection<BaseAngleSensor> Sensors { get; }

        public ushort PTOShaftPPR
        {
            get => _ptoShaftPpr;
            private set
            {
                // An equal value returns early, so PropertyChanged fires only on a real change,
                // and repeated polls of the same value raise nothing.
                if (_ptoShaftPpr == value)
                    return;
                _ptoShaftPpr = value;
                FirePropertyChangedEvent();
            }
        }

        public ushort WheelSpeedPPR
        {
            get => _wheelSpeedPpr;
            private set
            {
                if (_wheelSpeedPpr == value)
                    return;
                _wheelSpeedPpr = value;
                FirePropertyChangedEvent();
            }
        }

        public ushort WheelRadius
        {
            get => _wheelRadius;
            private set
            {
                if (_wheelRadius == value)
                    return;
                _wheelRadius = value;
                FirePropertyChangedEvent();
            }
        }

        /// <summary>
        /// Only asks for new values. The ready event follows later, from OnHardstopFresh, once both
        /// parameters report IsFresh.
        /// </summary>
        public void ResetFreshHardstopValues()
        {
            _spoutZHardstopMin.RequestFreshValue();
            _spoutZHardstopMax.RequestFreshValue();
        }

        private void OnHardstopFresh(object sender, EventArgs e)
        {
            // Each hardstop's FreshValueReceived ends up here. The first of the two to arrive
            // raises nothing, while the other is not yet fresh.
            if (_spoutZHardstopMin.IsFresh && _spoutZHardstopMax.IsFresh)
                SpoutZMinMaxHardstopReadonlyValuesFresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the parameter to the polled ones and hands each new value (the wire integer) on.
        /// </summary>
        private void OnValue(NumericParameter parameter, Action<double> apply)
        {
            // Registering and subscribing happen together, so no parameter is subscribed without
            // also being in Parameters.
            Parameters.Add(parameter);
            // The value is read from the parameter when the event fires and is converted through
            // decimal to double before apply scales it.
            parameter.ValueUpdated += (_, _) => apply((double)(decimal)parameter.Value);
        }
    }
}
