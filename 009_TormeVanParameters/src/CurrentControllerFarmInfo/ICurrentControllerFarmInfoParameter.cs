/*
 * Polling container for what the controller reports as active: data container, crop, field, truck,
 * bin and moisture offset, plus parent truck and truckload ids as Guids. It also offers an update
 * check and an ActiveFarmUpdated event.
 */
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo;

public interface ICurrentControllerFarmInfoParameter : IPollingParameterContainer
{
    public bool IsReceivingUpdates();
    public event EventHandler ActiveFarmUpdated;
    ControllerActiveDataContainer ActiveDataContainer { get; }
    Crop ActiveCrop { get; }
    Field ActiveField { get; }
    Truck ActiveTruck { get; }
    Bin ActiveBin { get; }
    MoistureOffset ActiveOffset { get; }
    Guid ActiveParentTruckId { get; }
    Guid ActiveParentTruckloadId { get;}
    uint CartGuid { get; set; }
}
