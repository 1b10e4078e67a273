/*
 * Keeps the latest status of one angle sensor as bindable properties. Update converts each raw
 * AngleSensorStatus field and assigns it through Set, which stores the value and raises a change
 * only when it differs. The bool setters also raise the labels and colors computed from them,
 * because those have no setters of their own. Subclasses add their sensor's extra values through
 * the same Set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Tools;
using Microsoft.Maui.Graphics;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.MachineSensorReading.AngleSensors
{
    /// <summary>
    /// One angle sensor as the controller reports it (AngleSensorStatus): angles and position in
    /// tenths, the voltage in millivolts, shown here in degrees, percent and volts. Calibrated is
    /// the app's own mark, set by the calibration pages. Changes are raised on the UI thread.
    /// </summary>
    public abstract class BaseAngleSensor : INotifyPropertyChanged
    {
        /// <summary>
        /// Scale for tenths: a raw angle of 453 becomes 45.3 degrees.
        /// </summary>
        private const double TENTHS = 0.1;
        /// <summary>
        /// Scale for millivolts: a raw 2500 becomes 2.5 volts.
        /// </summary>
        private const double MILLI = 0.001;
        private readonly IFormsDevice _device;
        private bool _errorStatus;
        private bool _calibrated;
        private bool _reversed;
        private double _voltage;
        private double _absoluteAngle;
        private double _calibratedAngle;
        private double _position;
        private double _minAngle;
        private double _maxAngle;
        private double _storedAngle;
        private double _minHardstopAngle;
        private double _maxHardstopAngle;
        private double _maxOutputDutyCycle;

        protected BaseAngleSensor(IFormsDevice device, AngleSensor sensorType)
        {
            _device = device;
            SensorType = sensorType;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public AngleSensor SensorType { get; }

        public bool ErrorStatus
        {
            get => _errorStatus;
            set
            {
                // StatusLabel and the three colors read ErrorStatus, so they are raised only when
                // it actually changed.
                if (Set(ref _errorStatus, value))
                    Raise(nameof(StatusLabel), nameof(StatusColor), nameof(ActiveCalibratedColor), nameof(ActiveColor));
            }
        }

        public bool Calibrated
        {
            get => _calibrated;
            set
            {
                // Update never sets Calibrated; it changes only when other code assigns it.
                if (Set(ref _calibrated, value))
                    Raise(nameof(StatusLabel), nameof(CalibratedColor), nameof(ActiveCalibratedColor));
            }
        }

        public bool Reversed
        {
            get => _reversed;
            // Private: only Update sets it, from the status byte.
            private set
            {
                if (Set(ref _reversed, value))
                    Raise(nameof(ReversedLabel));
            }
        }

        public double Voltage { get => _voltage; private set => Set(ref _voltage, value); }
        public double AbsoluteAngle { get => _absoluteAngle; private set => Set(ref _absoluteAngle, value); }
        public double CalibratedAngle { get => _calibratedAngle; private set => Set(ref _calibratedAngle, value); }
        public double Position { get => _position; private set => Set(ref _position, value); }
        public double MinAngle { get => _minAngle; private set => Set(ref _minAngle, value); }
        public double MaxAngle { get => _maxAngle; private set => Set(ref _maxAngle, value); }
        public double StoredAngle { get => _storedAngle; private set => Set(ref _storedAngle, value); }
        /// <summary>
        /// These three are internal and Update does not touch them, so they keep whatever code in
        /// this assembly last set.
        /// </summary>
        public double MinHardstopAngle { get => _minHardstopAngle; internal set => Set(ref _minHardstopAngle, value); }
        public double MaxHardstopAngle { get => _maxHardstopAngle; internal set => Set(ref _maxHardstopAngle, value); }
        public double MaxOutputDutyCycle { get => _maxOutputDutyCycle; internal set => Set(ref _maxOutputDutyCycle, value); }

        public string MinLabel => "Min";
        public string MaxLabel => "Max";
        public string StoredLabel => "Stored";
        public string MinHardstopLabel => "Min Hardstop";
        public string MaxHardstopLabel => "Max Hardstop";
        /// <summary>
        /// An error wins over calibration: an errored sensor reads Error even when Calibrated is
        /// true.
        /// </summary>
        public string StatusLabel => ErrorStatus ? "Error" : Calibrated ? "Calibrated" : "Not Calibrated";
        public string ReversedLabel => Reversed ? "Reversed" : "Normal";

        public Color StatusColor => ErrorStatus ? MauiEColors.Red : MauiEColors.DarkerGray;
        public Color CalibratedColor => Calibrated ? MauiEColors.Green : MauiEColors.LightGray;
        public Color ActiveCalibratedColor => ErrorStatus ? MauiEColors.Red : Calibrated ? MauiEColors.Green : MauiEColors.Orange;
        public Color ActiveColor => ErrorStatus ? MauiEColors.Gray : MauiEColors.EPrimary;

        internal void Update(AngleSensorStatus status)
        {
            // Any nonzero byte counts as true for the error and reversed flags.
            ErrorStatus = status.Error != 0;
            Reversed = status.Reversed != 0;
            // Each converted value goes through Set, so a repeated status raises no events.
            Voltage = MILLI * status.SensorVoltage;
            AbsoluteAngle = TENTHS * status.AbsoluteAngle;
            CalibratedAngle = TENTHS * status.CalibratedAngle;
            Position = TENTHS * status.Position;
            MinAngle = TENTHS * status.MinAngle;
            MaxAngle = TENTHS * status.MaxAngle;
            StoredAngle = TENTHS * status.StoredAngle;
        }

        /// <summary>
        /// Stores a changed value and raises its change; false when the value was the same.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string property = null)
        {
            // Uses the type's default equality, so a double is skipped only when it matches
            // exactly.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            // The raised name comes from CallerMemberName, so Set must be called from the
            // property's own setter, or the wrong name is raised.
            Raise(property);
            return true;
        }

        protected void Raise(params string[] properties)
        {
            // Each name gets its own event; with no names, nothing is raised.
            foreach (var property in properties)
                _device.FireOnUiThread(PropertyChanged, this, new PropertyChangedEventArgs(property));
        }
    }
}
