/*
 * Keeps one raw byte array for a custom controller parameter, locked in the Value accessors.
 * SetValue stores the bytes through Value and then sets SetPending, while Update never changes the
 * stored bytes.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerCropInfoParameter: ControllerParameter
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Null until SetValue runs. GetBytes returns this array directly, without the lock.
        /// </summary>
        private byte[] _value;

        public CurrentControllerCropInfoParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(byte[] bytes)
        {
            this.Value = bytes;
            this.SetPending = true;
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
                    // The cast throws InvalidCastException when a non-null value is not a byte[].
                    _value = (byte[])value;
                }
            }
        }
    }
}
