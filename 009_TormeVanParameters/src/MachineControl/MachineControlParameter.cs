using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineControl
{
    /// <summary>
    /// The machine control block (an angle calibration) as raw bytes. It is only written from the
    /// app; the container never reads it back, so Update leaves it alone.
    /// </summary>
    public class MachineControlParameter : ControllerParameter
    {
        private byte[] _value;
        private readonly object _lock = new object();

        public MachineControlParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public override byte[] GetBytes() => (byte[])Value;

        public override void SetValue(byte[] bytes)
        {
            Value = bytes;
            SetPending = true;
        }

        public override void Update(byte[] source)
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
            }
        }
    }
}
