/*
 * Applies parameter reads and write acknowledgements from the device to the shared parameter
 * objects held by the master container. Each received packet is routed by type. Plain read results
 * update parameters in the standard containers, extended read results update those in the extended
 * containers, and set results clear the pending flag on standard parameters. A read never
 * overwrites a parameter whose write is still pending, so an in-flight value is not replaced by an
 * older one; once the set result arrives, reads apply again.
 */
using TormeVan.Parameters.Common;
using Common.Logging;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Core.Communication
{
    public class ParsingEngine : IParsingEngine
    {
        private IDeviceConnection _deviceConnection;
        private readonly IList<IPollingParameterContainer> _parameters;
        private readonly IList<IPollingParameterContainer> _extendedParameters;
        private readonly ILog _logger;

        public ParsingEngine(IDeviceConnection deviceConnection, MasterParameterContainer masterParameterContainer, ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<ParsingEngine>();
            _logger.Info("Starting parsing engine");
            _deviceConnection = deviceConnection;
            _deviceConnection.PacketReceived += OnPacketReceived;

            // CRC failures arrive on a separate event and are only logged.
            _deviceConnection.CrcPacketFail += _deviceConnection_CrcPacketFail;

            _parameters = masterParameterContainer.Containers;
            _extendedParameters = masterParameterContainer.ExtendedContainers;
        }

        private void _deviceConnection_CrcPacketFail(object sender, Packet e)
        {
            _logger.Error($@"CRC Failed for Packet type [{e.Type}]!");
        }

        /// <summary>
        /// Packet types other than the three result types are ignored.
        /// </summary>
        private void OnPacketReceived(IDeviceConnection device, PacketReceivedEventArgs args)
        {
            var receievedPacked = args.ReceivedPacket.Packet;

            switch (receievedPacked.Type)
            {
                case PacketType.ParamRdResult:
                    ReceiveReadParameterResult(receievedPacked);
                    break;
                case PacketType.ParamExtRdResult:
                    ReceiveParameterExtendedReadResult(receievedPacked);
                    break;
                case PacketType.SetParamResult:
                    ReceiveSetParameterResult(receievedPacked);
                    break;

            }
        }

        /// <summary>
        /// Clears SetPending on each acknowledged parameter whatever result code was reported,
        /// which lets reads and polling of that parameter resume.
        /// </summary>
        private void ReceiveSetParameterResult(Packet receivedPacked)
        {
            var byteIndex = 0;
            var results = ParameterReadParser.GetParameterResults(receivedPacked, ref byteIndex);

            foreach (var result in results)
            {
                // Only the standard containers are searched, so acknowledgements here never clear
                // SetPending on extended parameters.
                var parameter = GetParameterFromId(_parameters, result.ParameterId);

                if (parameter != null)
                {
                    parameter.SetPending = false;
                }
            }
        }

        private void ReceiveParameterExtendedReadResult(Packet receievedPacked)
        {
            var byteIndex = 0;

            var resultCode = ParameterResultCode.Other;

            var results = ParameterExtendedReadParser.GetExtendedParameterResults(receievedPacked, ref byteIndex);

            foreach (var result in results)
            {
                // The result code is validated before the lookup, and fragments with missing or
                // undefined codes are dropped.
                if (GetParameterResultCode(result.ResultCode, out resultCode))
                {
                    var parameter = GetParameterFromId(_extendedParameters, result.ParameterId);

                    // Unknown ids and parameters awaiting a set result are skipped, so an
                    // in-flight write is not overwritten by a read.
                    if (parameter != null && !parameter.SetPending)
                    {
                        UpdateParameterFromParsedResult(resultCode, result.Value, parameter);
                    }
                }

            }
        }

        private void ReceiveReadParameterResult(Packet receievedPacked)
        {
            var byteIndex = 0;

            var resultCode = ParameterResultCode.Other;

            var results = ParameterReadParser.GetParameterResults(receievedPacked, ref byteIndex);

            foreach (var result in results)
            {
                var parameter = GetParameterFromId(_parameters, result.ParameterId);
                // Here the lookup runs first and the code check second, but the outcome matches
                // the extended path.
                if (parameter != null && GetParameterResultCode(result.ResultCode, out resultCode))
                {
                    if (!parameter.SetPending)
                    {
                        UpdateParameterFromParsedResult(resultCode, result.Value, parameter);
                    }
                }
            }
        }

        /// <summary>
        /// For example, a null byte or one that names no ParameterResultCode member yields Other
        /// and false, so callers skip that fragment; a defined byte is returned cast, with true.
        /// </summary>
        private static bool GetParameterResultCode(byte? resultCode, out ParameterResultCode parsedResultCode)
        {
            bool success;
            if (resultCode != null && Enum.IsDefined(typeof(ParameterResultCode), (ParameterResultCode)resultCode.Value))
            {
                parsedResultCode = (ParameterResultCode)resultCode;
                success = true;
            }
            else
            {
                parsedResultCode = ParameterResultCode.Other;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// A null id returns null without searching.
        /// </summary>
        private ControllerParameter? GetParameterFromId(IList<IPollingParameterContainer> parameters, ushort? parameterId)
        {
            ControllerParameter? controllerParameter = null;
            if (parameterId != null)
            {
                // This is a linear scan over every parameter of every container, and if ids
                // repeat, the first matching descriptor wins.
                controllerParameter = parameters
                    .SelectMany(x => x.Parameters)
                    .FirstOrDefault(y => y.Descriptor.Id == parameterId);
            }
            return controllerParameter;
        }

        /// <summary>
        /// Only Success applies the bytes; any other defined code leaves the value unchanged and
        /// logs a warning with the code's name and number.
        /// </summary>
        private void UpdateParameterFromParsedResult(ParameterResultCode resultCode, byte[] value, ControllerParameter parameter)
        {
            if (resultCode == ParameterResultCode.Success)
            {
                parameter.Update(value);
            }
            else
            {
                _logger.Warn($@"Parameter[{parameter.Descriptor.Id} - {parameter.Descriptor.Description}]" +
                    $@" set result [{resultCode} - {(byte)resultCode}]");
            }
        }
    }
}
