/*
 * Keeps a controller parameter whose value is a raw byte block sized to MerlinWeightRawReadings.
 * Update throws on null, drops arrays of the wrong length or unchanged content, then decodes
 * RawReadings and stores the bytes through Value, whose setter raises ValueUpdated with the
 * descriptor id. SetValue marks a send as pending before running the same checks.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Merlin
{
    public class MerlinWeightParameter : ControllerParameter
    {
        /// <summary>
        /// Arrays whose length differs from the marshalled structure size are ignored without an
        /// error.
        /// </summary>
        private readonly int _expectedParameterSize = Marshal.SizeOf(typeof(MerlinWeightRawReadings));
        public event EventHandler<uint> ValueUpdated;
        public MerlinWeightRawReadings RawReadings { get; private set; }

        private readonly object _lock = new object();
        private byte[] _value;

        public MerlinWeightParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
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
                ValueUpdated.Fire(this, Descriptor.Id);
            }
        }

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            // SetPending is set even when Update then discards the bytes.
            SetPending = true;
            Update(bytes);
        }

        public override void Update(byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (source.Count() != _expectedParameterSize)
            {
                return;
            }

            //if value is same as existing value, do not update
            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            // Decoding happens first, so handlers of ValueUpdated read a RawReadings that matches
            // the stored bytes.
            RawReadings = source.ByteArrayToStructure<MerlinWeightRawReadings>();
            Value = source;
        }
    }
}
