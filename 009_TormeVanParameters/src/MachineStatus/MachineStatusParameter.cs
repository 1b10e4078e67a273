/*
 * Keeps the latest machine-status block read from a controller and decodes it into a
 * MachineStatusRawReadings struct. Update ignores byte arrays whose length differs from the
 * struct's marshalled size, records the receive time, and skips payloads identical to the stored
 * one. A new payload is decoded into RawReadings first and then stored through Value, whose setter
 * raises ValueUpdated with the descriptor id. SetValue marks the parameter pending and then goes
 * through the same Update path.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineStatus
{
    class MachineStatusParameter : ControllerParameter
    {
        private byte[] _value;
        public event EventHandler<uint> ValueUpdated;
        public DateTime LastUpdateMessageReceieved;

        /// <summary>
        /// Marshal.SizeOf gives the struct's unmanaged size, so a payload of any other length is
        /// dropped without error.
        /// </summary>
        private int _expectedParameterSize = Marshal.SizeOf(typeof(MachineStatusRawReadings));
        private readonly object _lock = new object();

        public MachineStatusParameter(ControllerParameterDescriptor descriptor) : base(descriptor) 
        {
            LastUpdateMessageReceieved = DateTime.MinValue;
        }

        public MachineStatusRawReadings RawReadings { get; private set; }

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
                // The event is raised after the lock is released, so handlers can read Value
                // without waiting on this lock.
                EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
            }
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
                throw new ArgumentNullException("source"); 
            }

            if (source.Count() != _expectedParameterSize)
                return;

            // The time is stamped before the equality check, so a repeated identical payload still
            // counts as received.
            LastUpdateMessageReceieved = DateTime.Now;

            if (_value != null)
            {
                if (source.SequenceEqual(_value))
                    return;
            }

            // RawReadings is decoded before Value is set, so ValueUpdated handlers already see
            // readings that match the new bytes.
            RawReadings = ByteStructConvert.ByteArrayToStructure<MachineStatusRawReadings>(source);
            Value = source;
        }
    }
}
