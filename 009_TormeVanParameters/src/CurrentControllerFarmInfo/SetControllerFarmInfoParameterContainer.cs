/*
 * Pushes the caller's chosen active farm objects to the controller. The container owns seven
 * outgoing parameters, one each for data container, crop, field, truck, bin, offset and parent
 * truck. Each Set method marshals its struct into bytes with ByteStructConvert, stores them with
 * SetValue, which marks the parameter pending, then fires the parameter-ready-to-send event for
 * that parameter alone. The container is created with PollingPriority.None and with RequestUpdate
 * cleared.
 */
using Common.Tools;
using TormeVan.Parameters.Common;
using TormeVan.Farm.FarmObjects.Raw;
using TormeVan.Common;
using RenviRio.Communication;
using TormeVan.Parameters.CurrentControllerFarmInfo;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class SetControllerFarmInfoParameterContainer : ParameterContainer, ISetControllerFarmInfo
    {
        public SetControllerFarmInfoParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection,
            CurrentControllerActiveDataContainerInfoParameter currentControllerActiveDataContainerInfoParameter,
            CurrentControllerCropInfoParameter currentControllerCropInfoParameter,
            CurrentControllerFieldInfoParameter currentControllerFieldInfoParameter,
            CurrentControllerTruckInfoParameter currentControllerTruckInfoParameter,
            CurrentControllerBinInfoParameter currentControllerBinInfoParameter,
            CurrentControllerOffsetInfoParameter currentControllerOffsetInfoParameter,
            CurrentControllerParentTruckInfoParameter currentControllerParentTruckInfoParameter) :
            base(device, deviceConnection, PollingPriority.None)
        {
            _currentControllerActiveDataContainerInfoParameter = currentControllerActiveDataContainerInfoParameter;
            _currentControllerCropInfoParameter = currentControllerCropInfoParameter;
            _currentControllerFieldInfoParameter = currentControllerFieldInfoParameter;
            _currentControllerTruckInfoParameter = currentControllerTruckInfoParameter;
            _currentControllerBinInfoParameter = currentControllerBinInfoParameter;
            _currentControllerOffsetInfoParameter = currentControllerOffsetInfoParameter;
            _currentControllerParentTruckInfoParameter = currentControllerParentTruckInfoParameter;

            // Added to Parameters in this order; the parent-truck entry comes from the constructor
            // argument, which is the same object stored in its field.
            Parameters.Add(_currentControllerActiveDataContainerInfoParameter);
            Parameters.Add(_currentControllerCropInfoParameter);
            Parameters.Add(_currentControllerFieldInfoParameter);
            Parameters.Add(_currentControllerTruckInfoParameter);
            Parameters.Add(_currentControllerBinInfoParameter);
            Parameters.Add(_currentControllerOffsetInfoParameter);
            Parameters.Add(currentControllerParentTruckInfoParameter);

            // Cleared so the container starts with no update requested.
            RequestUpdate = false;
            ContainerType = ContainerId.SetControllerFarmInfo;
        }

        /// <summary>
        /// Every Set method calls SetValue before the send event, so the new bytes are stored and
        /// SetPending is set by the time the event's handlers run.
        /// </summary>
        public void SetControllerActiveDataContainerInfo(SetRawActiveDataContainerInfo dataContainerInfo)
        {
            // The struct's marshalled layout fixes the bytes sent, so changing a Set struct
            // changes what the controller receives.
            _currentControllerActiveDataContainerInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(dataContainerInfo));
            FireParameterReadyToSendEvent(_currentControllerActiveDataContainerInfoParameter);
        }
        public void SetControllerCropInfo(SetActiveCropInfo cropInfo)
        {
            _currentControllerCropInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(cropInfo));
            FireParameterReadyToSendEvent(_currentControllerCropInfoParameter);
        }

        public void SetControllerFieldInfo(SetActiveFieldInfo fieldInfo)
        {
            _currentControllerFieldInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(fieldInfo));
            FireParameterReadyToSendEvent(_currentControllerFieldInfoParameter);
        }

        public void SetControllerTruckInfo(SetActiveTruckInfo truckInfo)
        {
            _currentControllerTruckInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(truckInfo));
            FireParameterReadyToSendEvent(_currentControllerTruckInfoParameter);
        }
        
        /// <summary>
        /// Parent truck info goes through its own parameter, separate from the truck block sent by
        /// SetControllerTruckInfo.
        /// </summary>
        public void SetControllerParentTruckInfo(SetActiveParentTruckInfo truckInfo)
        {
            _currentControllerParentTruckInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(truckInfo));
            FireParameterReadyToSendEvent(_currentControllerParentTruckInfoParameter);
        }

        public void SetControllerBinInfo(SetActiveBinInfo binInfo)
        {
            _currentControllerBinInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(binInfo));
            FireParameterReadyToSendEvent(_currentControllerBinInfoParameter);
        }

        /// <summary>
        /// Only the parameter passed in is announced, so setting several objects fires one send
        /// event for each.
        /// </summary>
        public void SetControllerOffsetInfo(SetActiveOffsetInfo offsetInfo)
        {
            _currentControllerOffsetInfoParameter.SetValue(ByteStructConvert.StructureToByteArray(offsetInfo));
            FireParameterReadyToSendEvent(_currentControllerOffsetInfoParameter);
        }

        /// <summary>
        /// Each is set once in the constructor, and each Set method writes only to its own
        /// parameter.
        /// </summary>
        private CurrentControllerActiveDataContainerInfoParameter _currentControllerActiveDataContainerInfoParameter;
        private CurrentControllerCropInfoParameter _currentControllerCropInfoParameter;
        private CurrentControllerFieldInfoParameter _currentControllerFieldInfoParameter;
        private CurrentControllerTruckInfoParameter _currentControllerTruckInfoParameter;
        private CurrentControllerParentTruckInfoParameter _currentControllerParentTruckInfoParameter;
        private CurrentControllerBinInfoParameter _currentControllerBinInfoParameter;
        private CurrentControllerOffsetInfoParameter _currentControllerOffsetInfoParameter;
    }
}
