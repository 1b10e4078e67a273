/*
 * Write-only container for three numeric controller parameters: a memory-control command, a
 * file-restore state and a master-data-initialized state. None of them is polled or read back.
 * Each public method sets exactly one parameter and fires the ready-to-send event for that
 * parameter alone, so the other two are not sent with it.
 */
using System;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MemoryControl
{
    public class MemoryControlParameterContainer : ParameterContainer, IMemoryControlParameter
    {
        private NumericParameter _memoryControlParameter;
        private NumericParameter _restoreFileStateParameter;
        private NumericParameter _masterDataInitializedParameter;

        public MemoryControlParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, NumericParameter memoryControlParameter, NumericParameter restoreFileStateParameter, NumericParameter masterDataInitializedParameter) :
            base(device, deviceConnection, PollingPriority.None)
        {
            _memoryControlParameter = memoryControlParameter;
            _restoreFileStateParameter = restoreFileStateParameter;
            _masterDataInitializedParameter = masterDataInitializedParameter;
            Parameters.Add(_memoryControlParameter);
            Parameters.Add(_restoreFileStateParameter);
            Parameters.Add(_masterDataInitializedParameter);
            RequestUpdate = false;
            ContainerType = Common.ContainerId.MemoryControl;
        }

        public void ResetController(ResetFlags flags)
        {
            // The flags are cast to a single byte, which keeps only their low eight bits. The
            // other two states are sent as four-byte uints instead.
            _memoryControlParameter.SetValue((byte)flags);
            FireParameterReadyToSendEvent(_memoryControlParameter);
        }

        public void SetMasterDataState(MasterDataInitializeState state)
        {
            // The enum value is widened to uint and sent as four bytes in platform byte order.
            _masterDataInitializedParameter.SetValue(BitConverter.GetBytes((uint)state));
            FireParameterReadyToSendEvent(_masterDataInitializedParameter);
        }

        public void SetFileRestoreState(ControllerRestoreState state)
        {
            // Same encoding as the master-data state: the enum is cast to uint and sent as four
            // bytes.
            _restoreFileStateParameter.SetValue(BitConverter.GetBytes((uint)state));
            FireParameterReadyToSendEvent(_restoreFileStateParameter);
        }
    }
}
