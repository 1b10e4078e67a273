/*
 * Receives frames of active farm info, decodes each one into RawActiveFarmInfo and publishes the
 * raw bytes through Value, whose setter raises ValueUpdated with the descriptor Id. Update drops
 * frames whose length differs from the struct's marshalled size. It also skips repeats of the
 * stored frame, except the first frame after any connection status change, which is tracked
 * through sendFirstRawReading. LastUpdateMessageReceieved records when an accepted or repeated
 * frame last arrived.
 */
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;
using TormeVan.Farm.FarmObjects.Raw;
using System.Runtime.InteropServices;
using TormeVan.Common;
using TormeVan.Common.DataModels;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerFarmInfoParameter : ControllerParameter
    {
        /// <summary>
        /// The marshalled (unmanaged) size of RawActiveFarmInfo. A frame must be exactly this many
        /// bytes long to be decoded.
        /// </summary>
        private int _expectedParameterSize = Marshal.SizeOf(typeof(RawActiveFarmInfo));

        public event EventHandler<uint> ValueUpdated;

        private readonly object _lock = new object();
        private byte[] _value;

        private IDeviceConnection _deviceConnection;

        /// <summary>
        /// Starts true and is set true again on every connect or disconnect, so the next correctly
        /// sized frame is published even if its bytes match the stored ones.
        /// </summary>
        private bool sendFirstRawReading = true;

        public DateTime LastUpdateMessageReceieved;
        public RawActiveFarmInfo RawReadings { get; private set; }

        public CurrentControllerFarmInfoParameter(IDeviceConnection deviceConnection, ControllerParameterDescriptor descriptor) : base(descriptor)
        {
            LastUpdateMessageReceieved = DateTime.MinValue;
            _deviceConnection = deviceConnection;
            _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;
        }

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            // SetPending is set before Update runs, so it stays set even when Update discards the
            // bytes because of their length.
            this.SetPending = true;
            Update(bytes);
        }

        public override void Update(byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("bytes");
            }

            if (source.Count() != _expectedParameterSize)
            {
                // A frame of the wrong length returns silently and leaves the value, the readings
                // and the timestamp unchanged.
                return;
            }

            // Repeats are skipped only after the first post-connection frame has been delivered;
            // unchanged frames still count as received.
            if (_value != null && source.SequenceEqual(_value) && !sendFirstRawReading)
            {
                LastUpdateMessageReceieved = DateTime.Now;
                return;
            }

            sendFirstRawReading = false;

            // Decoded before Value is assigned, so RawReadings already matches the new bytes when
            // the setter raises ValueUpdated.
            RawReadings = ByteStructConvert.ByteArrayToStructure<RawActiveFarmInfo>(source);
                       
            Value = source;
            // Set once the frame has been handed on, so a caller that sees updates arriving
            // reads this frame's values.
            LastUpdateMessageReceieved = DateTime.Now;
        }

        public override object Value
        {
            get
            {
                lock (_lock)
                {
                    return _value;
                }
            }
            set
            {
                lock (_lock)
                {
                    _value = (byte[])value;
                }

                // Raised after the lock has been released, with the descriptor Id as the event
                // argument.
                EventsHelper.Fire(ValueUpdated, this, this.Descriptor.Id);
            }
        }

        private void _deviceConnection_ConnectionStatusChanged(object sender, bool connected)
        {
            sendFirstRawReading = true;
        }
    }
}
