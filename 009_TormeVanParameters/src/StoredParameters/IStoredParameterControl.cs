/*
 * Polling parameter container for stored controller parameters. It reads them from a file stream,
 * validates a value (optionally its default), converts one for sending, and sends a
 * ControllerParameter.
 */
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.StoredParameters
{
    public interface IStoredParameterControl : IPollingParameterContainer
    {
        void SendStoredParameter(ControllerParameter param);

        IList<StoredParameter> DeserilizeStoredParametersFile(FileStream fs);

        Tuple<bool, bool, string> ValidateParameterValue(StoredParameter storedParameter, bool validateDefault);

        void ConvertParameterToSend(StoredParameter parameter, bool sendDefault);
    }
}
