namespace RenviRio.Protocol
{
    /// <summary>
    /// A value held by the controller under Descriptor.Id. SetValue changes it locally before the
    /// write goes out and marks it SetPending; Update takes a value read from the controller.
    /// </summary>
    public abstract class ControllerParameter
    {
        protected ControllerParameter(ControllerParameterDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public ControllerParameterDescriptor Descriptor { get; }

        /// <summary>
        /// True from a local SetValue until the controller's set result arrives; reads leave the
        /// parameter alone meanwhile.
        /// </summary>
        public bool SetPending { get; set; }

        public abstract object Value { get; set; }

        /// <summary>
        /// The value as it goes on the wire.
        /// </summary>
        public abstract byte[] GetBytes();

        public virtual void SetValue(byte[] bytes)
        {
            SetPending = true;
            Update(bytes);
        }

        public abstract void Update(byte[] bytes);
    }
}
