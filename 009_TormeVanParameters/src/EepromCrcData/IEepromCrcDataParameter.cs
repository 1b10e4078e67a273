/*
 * Polling container that raises ConfigCrcUpdated, carrying an UpdatedBlockCrc value.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.EepromCrcData;

public interface IEepromCrcDataParameter : IPollingParameterContainer
{
    event EventHandler<UpdatedBlockCrc> ConfigCrcUpdated;
}
