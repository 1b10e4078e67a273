/*
 * Keeps a controller parameter holding a raw byte block sized to SmartFilterResultRawReadings.
 * Update rejects null with ArgumentNullException, skips arrays of any other length and content
 * equal to the stored bytes, then decodes RawReadings and assigns the bytes to Value. The Value
 * setter stores them under the lock and raises ValueUpdated with the descriptor id, which the
 * result container listens to.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.SmartFilterResult
{
    internal class SmartFilterResultParameter : ControllerParameter
    {
        private readonly int _expectedParameterSize = Marshal.SizeOf(typeof(SmartFilterResultRawReadings));
        public event EventHandler<uint> ValueUpdated;
        public SmartFilterResultRawReadings RawReadings { get; private set; }

        private readonly object _lock = new object();
        private byte[] _value;

        public SmartFilterResultParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            // The pending flag is raised before the checks in Update and stays set even if they
            // reject the bytes.
            SetPending = true;
            Update(bytes);
        }

        public override void Update(byte[] source)
        {
            if (source ==null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // A block of the wrong size is dropped silently and the previous readings stay in
            // place.
            if (source.Count() != _expectedParameterSize)
            {
                return;
            }

            //if value is same as existing value, do not update
            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            // RawReadings is assigned before Value, so the ValueUpdated handler reads the decoded
            // struct for these bytes.
            RawReadings = source.ByteArrayToStructure<SmartFilterResultRawReadings>();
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
                ValueUpdated.Fire(this, Descriptor.Id);
            }
        }
    }
}
