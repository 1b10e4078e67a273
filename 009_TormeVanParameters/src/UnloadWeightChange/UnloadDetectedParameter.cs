/*
 * Holds the raw bytes of an unload-detected reading and decodes them into an
 * UnloadDetectedRawReadings struct. Update accepts only buffers whose length matches the struct's
 * marshalled size and that differ from the stored bytes. It decodes RawReadings first and then
 * assigns Value, whose setter stores the bytes under a lock and raises ValueUpdated with the
 * descriptor id, so handlers see the new RawReadings. SetValue marks the parameter as pending
 * before running the same Update path.
 */
using TormeVan.Common;
using TormeVan.Common.RawReadings;
using Common.Tools;
using RenviRio.Protocol;
using System;
using System.Linq;

namespace TormeVan.Parameters.UnloadWeightChange
{
    public class UnloadDetectedParameter : ControllerParameter
    {
        public event EventHandler<UInt32> ValueUpdated;
        private byte[] _value;
        /// <summary>
        /// Marshalled size of the struct; Update drops a buffer of any other length without an
        /// error.
        /// </summary>
        private int _expectedParameterSize = System.Runtime.InteropServices.Marshal.
                SizeOf(typeof(UnloadDetectedRawReadings));
        private readonly object _lock = new object();

        public UnloadDetectedParameter(ControllerParameterDescriptor descriptor)
            : base(descriptor)
        {
        }

        public UnloadDetectedRawReadings RawReadings { get; private set; }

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

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            SetPending = true;
            this.Update(bytes);
           
        }

        public override void Update(byte[] source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            int size = source.Count();
            if (size != _expectedParameterSize)
            {
                return;
            }

            // Identical bytes return early, so a repeated reading raises no ValueUpdated event.
            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            RawReadings = ByteStructConvert.ByteArrayToStructure<UnloadDetectedRawReadings>(source);


            Value = source;
        }


    }
}
