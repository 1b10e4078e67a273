using System.Runtime.InteropServices;
using Common.Tools;
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineHours
{
    /// <summary>
    /// Holds the raw machine hours bytes and their decoded structure; a value of another size or
    /// equal to the last one is ignored, any other raises ValueUpdated with the descriptor id.
    /// </summary>
    public class MachineHoursParameter : ControllerParameter
    {
        private readonly int _expectedParameterSize = Marshal.SizeOf(typeof(MachineHoursRawReadings));
        private readonly object _lock = new object();
        private byte[] _value;

        public event EventHandler<uint> ValueUpdated;

        public MachineHoursRawReadings RawReadings { get; private set; }

        public MachineHoursParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public override byte[] GetBytes() => _value;

        public override void Update(byte[] source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (source.Length != _expectedParameterSize || (_value != null && source.SequenceEqual(_value)))
                return;
            RawReadings = source.ByteArrayToStructure<MachineHoursRawReadings>();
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
                EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
            }
        }
    }
}
