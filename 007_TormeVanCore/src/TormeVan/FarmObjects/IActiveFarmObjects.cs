/*
 * Exposes the active crop, field, truck, bin and moisture offset, the parent truck and truckload
 * ids, and the controller's active data container, with change notification. Implementations set
 * these from a FarmInfo file, from the controller, or from a new container.
 */
using TormeVan.Farm.FarmObjects;
using System.ComponentModel;

namespace TormeVan.Farm.FarmObjects
{
    public interface IActiveFarmObjects : INotifyPropertyChanged
    {
        ControllerActiveDataContainer ActiveDataContainer { get; }

        Crop ActiveCrop { get; }
        Field ActiveField { get; }
        Truck ActiveTruck { get; }
        Bin ActiveBin { get; }
        MoistureOffset ActiveOffset { get; }
        Guid ActiveParentTruckId { get; }
        Guid ActiveParentTruckloadId { get; }

        Task InitializeActiveObjectsFromFile(FarmInfo farmInfo);

        Task UpdateActivesFromController();

        void Refresh();

        Task UpdateActiveDataContainer(ControllerActiveDataContainer newActiveDataContainer);

        /// <summary>
        /// Each of these two events carries the truck's accumulated weight or volume as a double.
        /// </summary>
        event EventHandler<double> TruckAccumulatedWeightUpdated;
        event EventHandler<double> TruckAccumulatedVolumeUpdated;
    }
}
