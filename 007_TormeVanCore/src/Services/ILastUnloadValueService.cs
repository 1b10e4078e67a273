/*
 * Exposes read-only weight and volume values for the last unload and the truck's accumulated
 * total, announced through PropertyChanged and LastWeightUpdated.
 */
using System.ComponentModel;

namespace TormeVan.Core.Services
{
    public interface ILastUnloadValueService : INotifyPropertyChanged
    {
        double LastUnloadUnloadingValue { get; }
        double TruckUnloadingAccumulatedWeight { get; }
        double LastUnloadUnloadingVolume { get; }
        double TruckUnloadingAccumulatedVolume { get; }
        event EventHandler<EventArgs> LastWeightUpdated;
    }
}
