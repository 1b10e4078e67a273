/*
 * Turns set-parameter result packets from the device connection into typed events, one per
 * parameter the app writes. The constructor subscribes to every packet the connection delivers.
 * The handler parses each packet's result fragments, continues only for SetParamResult packets,
 * and raises the event that matches each fragment's parameter id, passing that fragment's result
 * code. Subscribers attach only to the events they need, and fragments with unlisted ids raise
 * nothing.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Core.Communication
{
    public class ParameterResultListener : 
        IAngleCalibrateResultListener,
        ISetReverseGateSensorResultListener,
        ISetReversePivotSensorResultListener,
        ISetReverseSpoutZSensorResultListener,
        ISetReverseFoldSensorResultListener,
        ISetSpoutZHardStopsResultListener,
        ISetAutomaticControlsDisabledResultListener,
        IMasterModeKeyResultListener
    {
        /// <summary>
        /// Angle calibration reports its own code type, while every other event carries a
        /// ParameterResult.
        /// </summary>
        public event EventHandler<AngleCalibrateResultCode>? AngleCalibrateResultReceived;
        public event EventHandler<ParameterResult>? ReverseFoldSensorResultReceived;
        public event EventHandler<ParameterResult>? ReverseGateSensorResultReceived;
        public event EventHandler<ParameterResult>? ReversePivotSensorResultReceived;
        public event EventHandler<ParameterResult>? ReverseSpoutZSensorResultReceived;
        public event EventHandler<ParameterResult>? SpoutZMaxHardstopResultReceived;
        public event EventHandler<ParameterResult>? SpoutZMinHardstopResultReceived;
        public event EventHandler<ParameterResult>? AutomaticControlsDisabledResultReceived;
        public event EventHandler<ParameterResult>? SetMasterModeRefreshResultReceived;

        public ParameterResultListener(IDeviceConnection deviceConnection)
        {
            // The handler is not detached anywhere here, so the listener receives packets for as
            // long as the connection raises them.
            deviceConnection.PacketReceived += _deviceConnection_PacketReceived;
        }

        private void _deviceConnection_PacketReceived(IDeviceConnection device, PacketReceivedEventArgs args)
        {
            // The parse cursor starts at the packet's first byte and is passed by reference so the
            // parser can advance it.
            var byteIndex = 0;

            // This is declared outside the loop, so a fragment with a missing or undefined result
            // code reports the value set by an earlier fragment in the same packet, or None if
            // there was none.
            var result = ParameterResult.None;
            var angleCalResult = AngleCalibrateResultCode.Unknown;

            // Parsing runs for every received packet, before the packet type is checked.
            var resultFragments = ParameterReadParser.GetParameterResults(args.ReceivedPacket.Packet, ref byteIndex);

            if (args.ReceivedPacket.Packet.Type == PacketType.SetParamResult)
            {
                foreach (var fragment in resultFragments)
                {
                    if (fragment.ParameterId != null)
                    {
                        // Only a code that names a defined ParameterResult member replaces the
                        // current result.
                        if (fragment.ResultCode != null && Enum.IsDefined(typeof(ParameterResult), (ParameterResult)fragment.ResultCode))
                        {
                            result = (ParameterResult)fragment.ResultCode;
                        }
                        
                        // The id is cast straight to ParameterResultIds, and ids without a case
                        // fall through the switch without raising anything.
                        switch ((ParameterResultIds)fragment.ParameterId)
                        {
                            case ParameterResultIds.HighGateMasterModeControl:
                                SetMasterModeRefreshResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.AutomaticControlsDisabled:
                                AutomaticControlsDisabledResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.REVERSE_FoldSensor:
                                ReverseFoldSensorResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.REVERSE_GateSensor:
                                ReverseGateSensorResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.REVERSE_PivotSensor:
                                ReversePivotSensorResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.REVERSE_SpoutZSensor:
                                ReverseSpoutZSensorResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.SpoutZMinHardstop:
                                SpoutZMinHardstopResultReceived?.Invoke(this, result);
                                break;
                            case ParameterResultIds.SpoutZMaxHardstop:
                                SpoutZMaxHardstopResultReceived?.Invoke(this, result);
                                break;

                            case ParameterResultIds.AngleCal:
                                // The ParameterResult value is cast numerically to
                                // AngleCalibrateResultCode, so the underlying number is kept
                                // rather than translated.
                                angleCalResult = (AngleCalibrateResultCode)result;

                                AngleCalibrateResultReceived?.Invoke(this, angleCalResult);
                                break;
                        }
                    }
                }
            }
        }
    }
}
