/*
 * Polling container exposing powered, travelled and auger hour totals as decimal values.
 */
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineHours;

public interface IMachineHoursParameter : IPollingParameterContainer
{
    decimal PoweredHours { get; }
    decimal TraveledHours { get; }
    decimal AugerHours { get; }
}
