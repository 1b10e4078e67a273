/*
 * Keeps one controller parameter whose value is a raw byte block the size of the RawMerlinControl
 * structure. Update accepts only arrays of exactly that length, ignores content equal to the
 * stored bytes, then decodes the bytes into RawReadings and stores them through Value, which
 * raises ValueUpdated with the descriptor id. SetValue marks a send as pending and then takes the
 * same Update path.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Merlin
{
    public class MerlinSettingsParameter : ControllerParameter
    {
        public RawMerlinControl RawReadings { get; private set; }

        /// <summary>
        /// Exact byte length a block must have; Update silently drops any array that is shorter or
        /// longer.
        /// </summary>
        private readonly int PARAMETER_SIZE = Marshal.SizeOf(typeof(RawMerlinControl));

        public event EventHandler<uint> ValueUpdated;

        private readonly object _lock = new object();
        private byte[] _value;
        
        public MerlinSettingsParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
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
            // Returns the stored array itself, which is null until an Update has been accepted.
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            // SetPending stays true even when Update then drops the bytes for a wrong length or
            // unchanged content.
            SetPending = true;
            Update(bytes);
        }

        public override void Update(byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (source.Count() != PARAMETER_SIZE)
            {
                return;
            }

            //if value is same as existing value, do not update
            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            // RawReadings is decoded before Value is assigned, so ValueUpdated handlers that read
            // RawReadings see the struct for these same bytes.
            RawReadings = source.ByteArrayToStructure<RawMerlinControl>();
            Value = source;
        }
    }
}
