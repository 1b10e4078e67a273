/*
 * Decodes fixed-size joystick status frames into JoystickStatusesRawReadings and publishes the
 * bytes through Value. The setter stores them under a private lock and then raises ValueUpdated
 * with the descriptor Id. Update drops frames whose length is wrong and frames equal to the stored
 * one, so ValueUpdated fires only when the bytes change.
 */
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;
using System.Runtime.InteropServices;

namespace TormeVan.Parameters.JoystickControl
{
    public class JoystickStatusesParameter : ControllerParameter
    {
        public event EventHandler<uint> ValueUpdated;

        /// <summary>
        /// The marshalled size of the status struct. Any frame of a different length is ignored.
        /// </summary>
        private int _expectedParameterSize = Marshal.SizeOf(typeof(JoystickStatusesRawReadings));
        private readonly object _lock = new object();

        private byte[] _value;

        public JoystickStatusesRawReadings RawReadings { get; private set; }

        public JoystickStatusesParameter(ControllerParameterDescriptor descriptor): base(descriptor)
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
                    _value = (byte[]) value;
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
            // SetPending is set before Update, so it stays set even when Update rejects the bytes.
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

            // Decoded before Value is assigned, so ValueUpdated handlers already find the readings
            // of this frame.
            RawReadings = ByteStructConvert.ByteArrayToStructure<JoystickStatusesRawReadings>(source);

            Value = source;
        }
    }
}
