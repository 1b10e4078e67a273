/*
 * Keeps one raw byte array for a custom controller parameter, and the Value accessors read and
 * write it under a private lock. SetValue writes the bytes through Value before setting
 * SetPending, while Update leaves the stored bytes untouched.
 */
using Common.Tools;
using RenviRio.Protocol;


namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerBinInfoParameter: ControllerParameter
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Null until the first SetValue. GetBytes returns this array directly, outside the lock.
        /// </summary>
        private byte[] _value;

        public CurrentControllerBinInfoParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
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
                    // Any non-null value that is not a byte[] makes this cast throw
                    // InvalidCastException.
                    _value = (byte[])value;
                }
            }
        }
    }   
}
