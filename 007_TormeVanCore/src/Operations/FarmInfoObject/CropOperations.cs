/*
 * Applies pending crop operations to the crop list held in the data manager's FarmInfo and reports
 * each outcome as a PendingOperationResult. Each method that changes data reads the operation's
 * Crop, looks up the stored crop by Id and changes the shared FarmInfo in place, so the result
 * depends on the order in which operations are applied. Id changes have their own paths: ordinary
 * edits keep the Id, UpdateId rekeys a crop, and AssignNewId repairs a repeated Id.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.FarmInfoObject
{
    public class CropOperations : ICropOperations, IFarmInfoOperations
    {
        public ILog _logger;
        public CropOperations(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<CropOperations>();
        }

        public PendingOperationResult Remove(IFarmOperation farmOperation, IDataManager dataManager)
        {
            Crop crop = farmOperation.Crop;
            PendingOperationResult result = PendingOperationResult.FAILURE;
            _logger.Info($"Remove Crop: [ {crop.Name} ({crop.Id})]");
            // The lookup is null-conditional, so a missing FarmInfo or Crops list gives NOT_FOUND
            // rather than an exception.
            Crop? existingCrop = dataManager.FarmInfo?.Crops?.FirstOrDefault(c => c.Id == crop.Id);
            if (existingCrop != null)
            {
                // FarmInfo is known to be non-null here because the lookup found a crop in it.
                dataManager.FarmInfo.RemoveFarmObject(FarmObjectType.CROP, existingCrop.Id);
                result = PendingOperationResult.SUCCESS;
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }

        public PendingOperationResult Add(IFarmOperation farmOperation, IDataManager dataManager)
        {
            Crop crop = farmOperation.Crop;
            PendingOperationResult result = PendingOperationResult.FAILURE;
            _logger.Info($"Add New Crop: [{crop.Name} ({crop.Id}) Density : {crop.Density} Moisture : {crop.Moisture} Temperature : {crop.Temperature}]");
            // Duplicates are judged by Id only, so a crop with a new name but an existing Id is
            // rejected. Unlike Remove and Edit, this path expects FarmInfo and its Crops list to
            // be non-null.
            if (dataManager.FarmInfo.Crops.Any(c => c.Id == crop.Id))
            {
                result = PendingOperationResult.DUPLICATE_ENTRY;
            }
            else
            {
                dataManager.FarmInfo.Crops.Add(crop);
                result = PendingOperationResult.SUCCESS;
            }
            return result;
        }

        public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
        {
            Crop? crop = editOperation.Crop;
            PendingOperationResult result = PendingOperationResult.FAILURE;
            // A missing Crop returns FAILURE before logging, because the log line dereferences it.
            if (crop == null)
            {
                return result;
            }
            _logger.Info($"Edit Crop: [{crop.Name} ({crop.Id}) Density : {crop.Density} Moisture : {crop.Moisture} Temperature : {crop.Temperature} MoistureId : {crop.MoistureId} ]");
            Crop? toBeEdited = dataManager.FarmInfo?.Crops?.FirstOrDefault(c => c.Id == crop.Id);
            if (toBeEdited != null)
            {
                // Copies the editable fields but never the Id, which changes only through
                // UpdateId.
                toBeEdited.Name = crop.Name;
                toBeEdited.Density = crop.Density;
                toBeEdited.Moisture = crop.Moisture;
                toBeEdited.Temperature = crop.Temperature;
                toBeEdited.MoistureId = crop.MoistureId;
                // The timestamp comes from the incoming crop, not from the clock.
                toBeEdited.LastModifiedDate = crop.LastModifiedDate;
                result = PendingOperationResult.SUCCESS;
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }

        public PendingOperationResult Select(IFarmOperation editOperation, IDataManager dataManager)
        {
            // Changes nothing and returns SUCCESS unconditionally.
            return PendingOperationResult.SUCCESS;
        }

        public PendingOperationResult Clear(IFarmOperation editOperation, IDataManager dataManager)
        {
            return PendingOperationResult.LIST_CLEARED;
        }

        public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            Crop? crop = updateIdOperation.Crop;
            PendingOperationResult result = PendingOperationResult.FAILURE;
            if (crop == null)
            {
                return result;
            }
            _logger.Info($"Edit Crop Id: [{crop.Name} ({updateIdOperation.Id}) => ({crop.Id})]");
            // Looks up the stored crop by the operation's Id, the old key, then writes the
            // incoming crop's Id as the new key. For example, operation Id X with crop Id Y turns
            // stored crop X into Y, or gives NOT_FOUND if no crop has X.
            Crop? toBeEdited = dataManager.FarmInfo?.Crops?.FirstOrDefault(c => c.Id.Equals(updateIdOperation.Id));
            if (toBeEdited != null)
            {
                toBeEdited.Id = crop.Id;
                toBeEdited.LastModifiedDate = crop.LastModifiedDate;
                result = PendingOperationResult.SUCCESS;
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }

        public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            Crop? crop = updateIdOperation.Crop;
            PendingOperationResult result = PendingOperationResult.FAILURE;
            // Grouping on the match predicate yields at most two groups, keyed true and false. The
            // true group holds every crop sharing the Id, and Skip(1) leaves the first one in list
            // order unchanged. For example, [A(id1), B(id2), C(id1)] searched with id1 gives
            // true:[A, C], so C gets a new Guid; a third copy would need another call.
            var duplicateCrop = dataManager.FarmInfo?.Crops?
            .GroupBy(t => t.Id == crop.Id)
            .FirstOrDefault(group => group.Key && group.Count() > 1)?
            .Skip(1)
            .FirstOrDefault();
            if (duplicateCrop != null)
            {
                duplicateCrop.Id = Guid.NewGuid();
                duplicateCrop.LastModifiedDate = DateTime.UtcNow;
                result = PendingOperationResult.SUCCESS;
                _logger.Info($"change duplicate Crop Id: [{duplicateCrop.Name}: {duplicateCrop.Id} ");
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }
    }
}
