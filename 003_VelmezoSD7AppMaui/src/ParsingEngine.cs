/*
 * Turns packets received from the device connection into parameter updates. The constructor
 * subscribes to the connection's packet and CRC-failure events, and each packet is dispatched by
 * type to a handler that walks its result fragments. Fragments are matched to ControllerParameter
 * objects by descriptor id across the shared MasterParameterContainer containers. A set result
 * clears the parameter's SetPending flag. A read result writes the value only when its code is
 * Success and no set is pending. Other packet types are ignored.
 */
using Common.Logging;
using Velmezo.SD7.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Velmezo.SD7.App.Maui;

public class ParsingEngine : IParsingEngine
{
    private readonly IList<IPollingParameterContainer> _parameters;
    private readonly IList<IPollingParameterContainer> _extendedParameters;

    private IDeviceConnection _deviceConnection;
    private readonly ILogger<ParsingEngine> _logger;

    public ParsingEngine(IServiceProvider provider, ILogger<ParsingEngine> logger)
    {
        _logger = logger;
        _logger.LogInformation("Starting parsing engine");

        // GetService returns null for an unregistered type. The connection and
        // MasterParameterContainer must therefore be registered before this engine is resolved, or
        // the event hookups below throw.
        _deviceConnection = provider.GetService<IDeviceConnection>();
        _deviceConnection.PacketReceived += OnPacketReceived;
        _deviceConnection.CrcPacketFail += _deviceConnection_CrcPacketFail;

        _parameters = provider.GetService<MasterParameterContainer>().Containers;
        // Extended results are looked up in the same list instance as normal reads, so an id
        // resolves to the same parameter whichever packet type carries it.
        _extendedParameters = _parameters;
    }

    private void _deviceConnection_CrcPacketFail(object? sender, Packet e)
    {
        _logger.LogError($"CRC Failed for Packet type [{e.Type}]!");
    }

    private void OnPacketReceived(IDeviceConnection device, PacketReceivedEventArgs args)
    {
        Packet packet = args.ReceivedPacket.Packet;

        switch (packet.Type)
        {
            // Protocol-specific type values are cast to the transport's PacketType so the switch
            // can compare them with packet.Type.
            case (PacketType)PfeCommPacketType.ReadParameterResult:
                _logger.LogInformation("ReadParameterResult");
                ReceiveReadParameterResult(packet);
                break;
            case (PacketType)PfeCommPacketType.ParameterExtendedReadResult:
                _logger.LogInformation("ParameterExtendedReadResult");
                ReceiveParameterExtendedReadResult(packet);
                break;
            case (PacketType)PfeCommPacketType.SetParameterResult:
                _logger.LogInformation("SetParameterResult");
                ReceiveSetParameterResult(packet);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Parses the reply with the read parser and uses only each fragment's id. SetPending is
    /// cleared whatever the fragment's result code, which lets SendingEngine poll that parameter
    /// again and lets read results update it.
    /// </summary>
    private void ReceiveSetParameterResult(Packet receievedPacked)
    {
        var currentPacketLocation = 0;
        foreach (ParameterReadResultFragment result in ParameterReadParser.GetParameterResults(receievedPacked, ref currentPacketLocation))
        {
            ControllerParameter? parameter = GetParameterFromId(_parameters, result.ParameterId);

            if (parameter is not null)
            {
                parameter.SetPending = false;
            }
        }
    }

    private void ReceiveParameterExtendedReadResult(Packet receievedPacked)
    {
        var currentPacketLocation = 0;
        // 0xFF only seeds the out variable; GetParameterResultCode overwrites it for every
        // fragment.
        var resultCode = (ParameterResultCode)0xFF;

        foreach (ParameterExtendedReadResponseFragment result in ParameterExtendedReadParser.GetExtendedParameterResults(receievedPacked, ref currentPacketLocation))
        {
            if (GetParameterResultCode(result.ResultCode, out resultCode))
            {
                ControllerParameter? parameter = GetParameterFromId(_extendedParameters, result.ParameterId);

                // While SetPending is true, read results for that parameter are dropped until a
                // SetParameterResult clears the flag, so a value read before the set is
                // acknowledged does not replace the local one.
                if (parameter is not null && !parameter.SetPending)
                {
                    UpdateParameterFromParsedResult(resultCode, result.Value, parameter);
                }
            }
        }
    }

    private void ReceiveReadParameterResult(Packet receievedPacked)
    {
        var currentPacketLocation = 0;
        var resultCode = (ParameterResultCode)0xFF;

        foreach (ParameterReadResultFragment result in ParameterReadParser.GetParameterResults(receievedPacked, ref currentPacketLocation))
        {
            ControllerParameter? parameter = GetParameterFromId(_parameters, result.ParameterId);

            // The && chain short-circuits. An unknown id skips the result-code check, and a code
            // outside ParameterResultCode skips the update without any log.
            if (parameter is not null && GetParameterResultCode(result.ResultCode, out resultCode) && !parameter.SetPending)
            {
                UpdateParameterFromParsedResult(resultCode, result.Value, parameter);
            }
        }
    }

    /// <summary>
    /// Accepts the byte only if it names a defined ParameterResultCode member. A null or undefined
    /// byte returns false with 0xFF in the out value.
    /// </summary>
    private static bool GetParameterResultCode(byte? resultCode, out ParameterResultCode parsedResultCode)
    {
        if (resultCode.HasValue && Enum.IsDefined(typeof(ParameterResultCode), (ParameterResultCode)resultCode.Value))
        {
            parsedResultCode = (ParameterResultCode)resultCode;
            return true;
        }
        parsedResultCode = (ParameterResultCode)0xFF;
        return false;
    }

    private ControllerParameter? GetParameterFromId(IList<IPollingParameterContainer> parameters, ushort? parameterId)
    {
        ControllerParameter? parameter = null;

        if (parameterId.HasValue)
        {
            // Flattens every container's parameters and takes the first whose descriptor id
            // matches. With duplicate ids, the earlier container wins, and a missing id yields
            // null. Each lookup scans all parameters.
            parameter = parameters.SelectMany(x => x.Parameters).FirstOrDefault(y => y.Descriptor.Id == parameterId);
        }

        return parameter;
    }

    /// <summary>
    /// Only Success applies the raw bytes through ControllerParameter.Update. Any other defined
    /// code is logged as a warning with its name and numeric value, and the parameter is left
    /// unchanged.
    /// </summary>
    private void UpdateParameterFromParsedResult(ParameterResultCode resultCode, byte[] value, ControllerParameter parameter)
    {
        if (resultCode == ParameterResultCode.Success)
        {
            parameter.Update(value);
        }
        else
        {
            _logger.LogWarning($"Parameter[{parameter.Descriptor.Id} - {parameter.Descriptor.Description}] set result [{resultCode} - {(byte)resultCode}]");
        }
    }
}
