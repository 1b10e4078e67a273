/*
 * Keeps the latest raw byte block of a sensor-readings controller parameter and decodes it into a
 * MachineSensorRawReadings structure. Update accepts a block only when its length equals the
 * marshalled size of that structure and its bytes differ from the stored ones. Accepted bytes are
 * decoded into RawReadings first and then stored through Value, which raises ValueUpdated with the
 * descriptor id.
 */
using System;
using System.Linq;
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineSensorReading
{
    internal class MachineSensorReadingParameter : ControllerParameter
    {
        private byte[] _value;
        public MachineSensorRawReadings RawReadings { get; private set; }
        /// <summary>
        /// The unmanaged size of MachineSensorRawReadings, in bytes; Update drops input of any
        /// other length silently.
        /// </summary>
        private int _expectedParameterSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MachineSensorRawReadings));
        private readonly object _lock = new object();

        public event EventHandler<uint> ValueUpdated;

        public MachineSensorReadingParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {

        }
        
        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            SetPending = true;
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
                return;
            }
            
            // Identical content returns here, so Update raises ValueUpdated only when the bytes
            // actually change.
            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            // Decoding happens before Value is assigned, so ValueUpdated listeners already see a
            // RawReadings that matches the new bytes.
            RawReadings = ByteStructConvert.ByteArrayToStructure<MachineSensorRawReadings>(source);
            Value = source;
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
                EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
            }
        }
    }
}
