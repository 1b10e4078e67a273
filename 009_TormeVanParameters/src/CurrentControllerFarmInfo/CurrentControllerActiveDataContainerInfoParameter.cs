/*
 * Keeps one raw byte array for a custom controller parameter, and the Value accessors read and
 * write it under a private lock. SetValue stores the bytes through Value and then marks the
 * parameter pending, while Update leaves the stored bytes as they are.
 */
using Common.Tools;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerActiveDataContainerInfoParameter : ControllerParameter
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Null until SetValue or the Value setter runs. GetBytes returns this same array
        /// reference, without taking the lock.
        /// </summary>
        private byte[] _value;

        public CurrentControllerActiveDataContainerInfoParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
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
                    // The cast throws InvalidCastException for any non-null value that is not a
                    // byte[].
                    _value = (byte[])value;
                }
            }
        }
    }
}
