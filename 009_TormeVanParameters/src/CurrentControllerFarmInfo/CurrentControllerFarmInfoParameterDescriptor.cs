using System;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    /// <summary>
    /// Descriptor for the read-only farm info parameter; it holds the connection because the
    /// parameter it creates needs it.
    /// </summary>
    public class CurrentControllerFarmInfoParameterDescriptor : ControllerParameterDescriptor
    {
        public CurrentControllerFarmInfoParameterDescriptor(uint id, string name,
            IDeviceConnection deviceConnection) :
            base(ParameterType.ComplexParameter, id, name)
        {
            _deviceConnection = deviceConnection;
        }

        /// <summary>
        /// Always reports no error; a null result means valid.
        /// </summary>
        public string? Validate(CurrentControllerFarmInfoParameter parameter)
        {
            //Note no data model specific validation can be done at this level - it is done higher up in the view or view model.
            //This function is added to the descriptor so that helpers can call it generically.
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is CurrentControllerFarmInfoParameter)
                return Validate((CurrentControllerFarmInfoParameter)parameter);

            // Passing any other parameter type is a programming error, so it throws instead of
            // returning a message.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        /// <summary>
        /// Each call returns a new parameter bound to this descriptor and the stored connection.
        /// </summary>
        public override ControllerParameter CreateStoreInstance()
        {
            return new CurrentControllerFarmInfoParameter(_deviceConnection, this);
        }

        readonly IDeviceConnection _deviceConnection;
    }
}
