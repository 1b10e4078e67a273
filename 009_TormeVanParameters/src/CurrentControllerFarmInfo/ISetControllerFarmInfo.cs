/*
 * The write side of the active farm selection. Each method takes one Set…Info value: a data
 * container, crop, field, truck, parent truck, bin or offset. These names parallel the
 * SET_ACTIVE_…_INFO ids in ParameterId.
 */
using TormeVan.Farm.FarmObjects.Raw;
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo;

public interface ISetControllerFarmInfo : IPollingParameterContainer
{
    void SetControllerActiveDataContainerInfo(SetRawActiveDataContainerInfo dataContainerInfo);
    void SetControllerCropInfo(SetActiveCropInfo cropInfo);
    void SetControllerFieldInfo(SetActiveFieldInfo fieldInfo);
    void SetControllerTruckInfo(SetActiveTruckInfo truckInfo);
    void SetControllerParentTruckInfo(SetActiveParentTruckInfo truckInfo);
    void SetControllerBinInfo(SetActiveBinInfo binInfo);
    void SetControllerOffsetInfo(SetActiveOffsetInfo OffsetInfo);
}
