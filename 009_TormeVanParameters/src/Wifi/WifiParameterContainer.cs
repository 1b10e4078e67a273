/*
 * Groups the device's SSID, password and channel parameters into one low-priority container and
 * exposes them as properties. Each setter compares the new value with the current one, writes it
 * into its parameter and then raises FireParameterReadyToSendEvent for that parameter, so an
 * unchanged value produces no send. The SSID parameter's SetPending flag is set whenever that
 * parameter reports an update and cleared when the connection reports it is connected.
 */
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;
using System.Text;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.WifiSettings;

namespace TormeVan.Parameters.Wifi
{
    public class WifiParameterContainer : ParameterContainer, IWifiParameter
    {
        private StringParameter _ssidParameter;
        private StringParameter _passwordParameter;
        private readonly NumericParameter _channelParameter;
        
        public WifiParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, StringParameter ssidParameter, StringParameter passwordParameter, RefreshableNumericParameter channelParameter)
            : base(device, deviceConnection, PollingPriority.Low)
        {
            _ssidParameter = ssidParameter;
            _passwordParameter = passwordParameter;
            _channelParameter = channelParameter;

            Parameters.Add(_ssidParameter);
            Parameters.Add(_passwordParameter);
            Parameters.Add(_channelParameter);

            ContainerType = ContainerId.WifiSettings;
            RequestUpdate = true;

            // Only a true status clears the flag; a false status leaves SetPending as it was.
            deviceConnection.ConnectionStatusChanged += (_, b) =>
            {
                if (b == true)
                {
                    _ssidParameter.SetPending = false;
                }
            };

            _ssidParameter.ValueUpdated += (sender, u) =>
            {
                FirePropertyChangedEvent(nameof(SSID));
                _ssidParameter.SetPending = true;
            };
        }

        public string SSID
        {
            get => TextOf(_ssidParameter);
            set
            {
                if (value != SSID)
                {
                    // Strings are sent as UTF-8 with a trailing NUL byte appended, so "ab" becomes
                    // three bytes.
                    _ssidParameter.SetValue(Encoding.UTF8.GetBytes(value + "\0"));

                    FireParameterReadyToSendEvent(_ssidParameter);
                }
            }
        }

        public string Password
        {
            get => _passwordParameter.GetValueString();
            set
            {
                if (value != _passwordParameter.GetValueString())
                {
                    _passwordParameter.SetValue(Encoding.UTF8.GetBytes(value + "\0"));

                    FireParameterReadyToSendEvent(_passwordParameter);
                }
            }
        }

        public UInt16 Channel
        {
            get
            {
                // Convert.ToUInt16 throws OverflowException if the stored value falls outside 0 to
                // 65535.
                return Convert.ToUInt16(_channelParameter.Value);
            }
            set
            {
                if (value != Convert.ToUInt16(_channelParameter.Value))
                {
                    // The numeric parameter takes a decimal, so the channel is widened before
                    // SetValue.
                    _channelParameter.SetValue((decimal)value);

                    FireParameterReadyToSendEvent(_channelParameter);
                }
            }
        }

    }
}
