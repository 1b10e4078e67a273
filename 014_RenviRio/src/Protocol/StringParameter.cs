using System.Text;
using Common.Tools;

namespace RenviRio.Protocol
{
    /// <summary>
    /// Text as UTF-8 bytes; the controller sends it NUL-terminated or NUL-padded, and
    /// GetValueString keeps those NULs for the caller to cut. ValueUpdated carries the parameter
    /// id and fires on the first value and on every change.
    /// </summary>
    public class StringParameter : ControllerParameter
    {
        private readonly object _lock = new object();
        private byte[] _bytes = Array.Empty<byte>();
        private bool _received;

        public StringParameter(StringParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public event EventHandler<uint> ValueUpdated;

        public override object Value
        {
            get => GetValueString();
            set => Update(Encoding.UTF8.GetBytes((string)value));
        }

        public string GetValueString()
        {
            lock (_lock)
            {
                return Encoding.UTF8.GetString(_bytes);
            }
        }

        public override void Update(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));
            lock (_lock)
            {
                if (_received && bytes.AsSpan().SequenceEqual(_bytes))
                    return;
                _received = true;
                _bytes = (byte[])bytes.Clone();
            }

            EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
        }

        public override byte[] GetBytes()
        {
            lock (_lock)
            {
                return (byte[])_bytes.Clone();
            }
        }
    }
}
