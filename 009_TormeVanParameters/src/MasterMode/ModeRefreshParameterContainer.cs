/*
 * Sends a refresh value to the controller through a single numeric parameter that is never polled
 * or read back, because the priority is None and RequestUpdate is false. Tickle writes the master
 * key into that parameter and then signals it ready to send.
 */
using Common.Tools;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;

namespace TormeVan.Parameters.MasterMode
{
    class ModeRefreshParameterContainer : ParameterContainer, IModeRefreshParameter
    {
        private NumericParameter _modeRefreshParameter;

        public ModeRefreshParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection,
            NumericParameter modeRefreshParameter) :
            base(device, deviceConnection, PollingPriority.None)
        {
            _modeRefreshParameter = modeRefreshParameter;
            Parameters.Add(_modeRefreshParameter);
            RequestUpdate = false;
            ContainerType = Common.ContainerId.ModeRefresh;
        }

        public void Tickle(uint masterKey)
        {
            // The key goes out as the four bytes BitConverter produces, in platform byte order.
            _modeRefreshParameter.SetValue(BitConverter.GetBytes(masterKey));
            FireParameterReadyToSendEvent(_modeRefreshParameter);
        }
    }
}
