/*
 * Decodes fixed-size frames of EEPROM CRC data into EepromCrcDataRawReadings and publishes them
 * through Value. After the bytes are stored under the lock, the setter raises ValueUpdated with
 * the descriptor Id. Update ignores frames of the wrong length and frames identical to the stored
 * one, so ValueUpdated fires only when the bytes change.
 */
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;
using System.Runtime.InteropServices;

namespace TormeVan.Parameters.EepromCrcData
{
    public class EepromCrcDataParameter : ControllerParameter
    {
        public event EventHandler<uint> ValueUpdated;

        /// <summary>
        /// The marshalled size of the readings struct. Frames of any other length are dropped
        /// without notice.
        /// </summary>
        private int _expectedParameterSize = Marshal.SizeOf(typeof(EepromCrcDataRawReadings));
        private readonly object _lock = new object();

        private byte[] _value;

        public EepromCrcDataRawReadings RawReadings { get; private set; }

        public EepromCrcDataParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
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

                EventsHelper.Fire(ValueUpdated, this, this.Descriptor.Id);
            }
        }

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            this.SetPending = true;
            // SetPending is set first, so it remains set even if Update then rejects the bytes.
            Update(bytes);
        }

        public override void Update(byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (source.Count() != _expectedParameterSize)
            {
                return;
            }

            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            // Assigned before Value so that ValueUpdated handlers, such as the container's, read
            // the readings of this frame.
            RawReadings = ByteStructConvert.ByteArrayToStructure<EepromCrcDataRawReadings>(source);

            Value = source;
        }
    }
}
