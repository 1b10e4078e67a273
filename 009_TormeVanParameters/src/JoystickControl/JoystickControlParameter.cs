/*
 * Holds an outgoing byte array under a lock; SetValue stores it and marks it pending, while Update
 * ignores incoming bytes, so only this side changes the value.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.JoystickControl
{
    public class JoystickControlParameter : ControllerParameter
    {
        private byte[] _value = null;
        private readonly Object _lock = new Object();

        public JoystickControlParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        /// <summary>
        /// Returns the stored array itself, without copying it.
        /// </summary>
        public override byte[] GetBytes() { return _value; }

        public override void SetValue(byte[] bytes)
        {
            Value = bytes;
            SetPending = true;
        }

        public override void Update(byte[] source)
        {
            //DO NOTHING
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
                    // A value that is not a byte array throws InvalidCastException; null is stored
                    // as it is.
                    _value = (byte[])value;
                }
            }
        }
    }
}
