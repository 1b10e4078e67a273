/*
 * Wraps one numeric mode-key parameter in a low-priority polled container and mirrors its bytes as
 * the uint ControllerStoredKey. When the parameter reports a new value, a background task decodes
 * it and assigns the property. The property raises PropertyChanged and StoredKeyUpdated only when
 * the key actually changes. SetKey works the other way: it writes the key bytes into the parameter
 * and signals that the parameter is ready to send.
 */
using System;
using System.Threading.Tasks;
using Common.Tools;
using TormeVan.Common.Extensions;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MasterMode
{
    class ModeKeyParameterContainer : ParameterContainer, IModeKeyParameter
    {
        private NumericParameter _modeKeyParameter;
        public event EventHandler<uint> StoredKeyUpdated;
        private uint _controllerStoredKey;
        public ModeKeyParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection,
            NumericParameter modeKeyParameter) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            _modeKeyParameter = modeKeyParameter;
            Parameters.Add(_modeKeyParameter);
            _modeKeyParameter.ValueUpdated += _modeKeyParameter_ValueUpdated;
            RequestUpdate = true;
            ContainerType = Common.ContainerId.ModeControl;
        }

        private void _modeKeyParameter_ValueUpdated(object sender, uint e)
        {
            Task.Run(() =>
            {
                byte[] bytes = _modeKeyParameter.GetBytes();
                // A null or empty payload resets the key to 0. BitConverter.ToUInt32 reads four
                // bytes from index 0 in the platform's byte order.
                if (bytes != null && bytes.Length > 0)
                {
                    ControllerStoredKey = BitConverter.ToUInt32(bytes, 0);
                }
                else
                {
                    ControllerStoredKey = 0;
                }
            }).ThrowsExceptionOnMainThread();
        }

        public uint ControllerStoredKey
        {
            get
            {
                return _controllerStoredKey;
            }
            set
            {
                // Assigning the same key twice raises the events only once. For example, setting 5
                // and then 5 again notifies on the first assignment only.
                if (_controllerStoredKey != value)
                {
                    _controllerStoredKey = value;
                    FirePropertyChangedEvent("ControllerStoredKey");
                    StoredKeyUpdated?.Invoke(this, _controllerStoredKey);
                }
            }
        }

        public void SetKey(uint newKey)
        {
            // BitConverter.GetBytes on a uint yields four bytes in platform byte order. This
            // matches how the value handler decodes them.
            _modeKeyParameter.SetValue(BitConverter.GetBytes(newKey));
            FireParameterReadyToSendEvent(_modeKeyParameter);
        }
    }
}
