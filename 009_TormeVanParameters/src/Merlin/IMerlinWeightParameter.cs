/*
 * Read-only view of weight readings from a polling container. It covers cart, axle, filtered and
 * EMA weights, five loadcell weights with a matching error state for each, two Merlin online
 * flags, load balance, overload state and the weight and uint time of the last unload. Refresh is
 * the only method declared here.
 */
#nullable enable

using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.Merlin
{
    public interface IMerlinWeightParameter : IPollingParameterContainer
    {
        double CartWeight { get; }
        double AxleWeight { get; }
        double FilteredCartWeight { get; }
        double Loadcell1Weight { get; }
        double Loadcell2Weight { get; }
        double Loadcell3Weight { get; }
        double Loadcell4Weight { get; }
        double Loadcell5Weight { get; }
        double LastUnloadWeight { get; }
        uint LastUnloadTime { get; }
        bool Merlin1Online { get; }
        bool Merlin2Online { get; }
        double LoadBalance { get; }
        OverloadedState OverloadedState { get; }
        double EmaWeight { get; }
        LoadcellError Loadcell1Error { get; }
        LoadcellError Loadcell2Error { get; }
        LoadcellError Loadcell3Error { get; }
        LoadcellError Loadcell4Error { get; }
        LoadcellError Loadcell5Error { get; }
        void Refresh();
    }
}
