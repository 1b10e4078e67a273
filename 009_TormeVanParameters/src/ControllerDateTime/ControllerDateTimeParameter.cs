/*
 * Holds the controller date/time as a raw byte block plus its decoded
 * ControllerDateTimeRawReadings. Controller data arrives through Update, and local data through
 * SetValue, which first sets SetPending. Both pass the same filter: null throws, and only a block
 * of the struct's marshalled size that differs from the stored one is decoded and stored.
 */
#nullable enable

using System;
using System.Linq;
using System.Runtime.InteropServices;

using RenviRio.Protocol;
using TormeVan.Common;
using System.Diagnostics.CodeAnalysis;
using Common.Tools;

namespace TormeVan.Parameters.ControllerDateTime
{
    /// <summary>
    /// This is a parameter containing all information for sending date/time to the controller.
    /// </summary>
    public class ControllerDateTimeParameter : ControllerParameter
    {

        public event EventHandler<uint>? ValueUpdated;

        /// <summary>
        /// Computed once from the struct's marshalled size; Update drops blocks of any other length
        /// without raising an event.
        /// </summary>
        readonly int _expectedParameterSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ControllerDateTimeRawReadings));

        readonly object _lock = new object();

        private byte[]? _value;

        public ControllerDateTimeRawReadings RawReadings { get; private set; }

        //*************************************************************************************
        [SuppressMessage("Style", "VSTHRD003:Avoid awaiting foreign Tasks", Justification = "<Pending>")]
        public ControllerDateTimeParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public override byte[]? GetBytes()
        {
            return _value;
        }
        
        public override void SetValue(byte[]? bytes)
        {
            SetPending = true;
            Update(bytes);
        }

        public override void Update(byte[]? source)
        {
            if (source == null) throw new ArgumentNullException("bytes");

            if (source.Count() != _expectedParameterSize)
                return;

            // An identical repeat is skipped, so ValueUpdated marks a real change.
            if (_value != null && source.SequenceEqual(_value))
                return;

            // Decoded before Value is set, so RawReadings already matches the new bytes when
            // ValueUpdated handlers run.
            RawReadings = ByteStructConvert.ByteArrayToStructure<ControllerDateTimeRawReadings>(source);
            Value = source;
        }

        public override object? Value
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
                    _value = (byte[]?)value;
                }
                // Raised after the lock is released, carrying Descriptor.Id rather than the bytes.
                EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
            }
        }
    }
}
