/*
 * Applies pending farm operations to the farm list in the data manager's FarmInfo and returns a
 * PendingOperationResult for each. Methods match the operation's Farm by Id and change the stored
 * farms in place. Add also triggers a parent-reference update across FarmInfo, and Remove refuses
 * to delete a farm that any field still names as its parent. UpdateId rekeys a farm from the
 * operation's Id to the incoming Id, and AssignNewId gives a fresh Guid to the second farm sharing
 * an Id.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.FarmInfoObject
{
    public class FarmOperations : IFarmOperations, IFarmInfoOperations
    {
        private ILog _logger;
        public FarmOperations(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<FarmOperations>();
        }

        public PendingOperationResult Add(IFarmOperation addOperation, IDataManager dataManager)
        {
            PendingOperationResult result = PendingOperationResult.FAILURE;
            Farm.FarmObjects.Farm farm = addOperation.Farm;
            // The timestamp is set before the duplicate check, so the incoming farm is stamped
            // even when it is rejected.
            farm.LastModifiedDate = DateTime.UtcNow;
            _logger.Info($"Adding New Farm: [{farm.Name} ({farm.Id})]");
            if (dataManager.FarmInfo.Farms.Any(f => f.Id == farm.Id))
            {
                result = PendingOperationResult.DUPLICATE_ENTRY;
            }
            else
            {
                dataManager.FarmInfo.Farms.Add(farm);
                _logger.Info("Updating Parent References");
                // Runs only after the farm has been added, so the update over FarmInfo includes
                // the new farm.
                dataManager.FarmInfo.UpdateParentReferences(_logger);
                result = PendingOperationResult.SUCCESS;
            }
            return result;
        }

        public PendingOperationResult Clear(IFarmOperation clearOperation, IDataManager dataManager)
        {
            // Changes nothing and returns LIST_CLEARED unconditionally.
            return PendingOperationResult.LIST_CLEARED;
        }

        public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            PendingOperationResult result = PendingOperationResult.FAILURE;
            Farm.FarmObjects.Farm farm = updateIdOperation.Farm;
            _logger.Info($"Editing Farm Id: [{farm.Name} ({updateIdOperation.Id}) => ({farm.Id})]");
            // Finds the farm by the old key in the operation's Id and replaces it with the
            // incoming farm's Id. LastModifiedDate is copied from the incoming farm rather than
            // taken from the clock.
            Farm.FarmObjects.Farm? toBeEdited = dataManager.FarmInfo?.Farms?.FirstOrDefault(f => f.Id.Equals(updateIdOperation.Id));
            if (toBeEdited != null)
            {
                toBeEdited.Id = farm.Id;
                toBeEdited.LastModifiedDate = farm.LastModifiedDate;
                result = PendingOperationResult.SUCCESS;
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }

        public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
        {
            PendingOperationResult result = PendingOperationResult.FAILURE;
            Farm.FarmObjects.Farm farm = editOperation.Farm;
            _logger.Info($"Editing Farm: [{farm.Name} ({farm.Id})]");
            Farm.FarmObjects.Farm? toBeEdited = dataManager.FarmInfo?.Farms?.FirstOrDefault(f => f.Id == farm.Id);
            if (toBeEdited != null)
            {
                // Only the name, timestamp and parent client are updated, and the Id stays as
                // stored. The parent client goes through SetParentClient rather than a plain
                // assignment.
                toBeEdited.Name = farm.Name;
                toBeEdited.LastModifiedDate = farm.LastModifiedDate;
                toBeEdited.SetParentClient(farm.ParentClient);
                result = PendingOperationResult.SUCCESS;
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }

        public PendingOperationResult Remove(IFarmOperation removeOperation, IDataManager dataManager)
        {
            PendingOperationResult result = PendingOperationResult.FAILURE;
            Farm.FarmObjects.Farm farm = removeOperation.Farm;
            _logger.Info($"Removing Farm: [{farm.Name} ({farm.Id})]");
            Farm.FarmObjects.Farm? toBeRemoved = dataManager.FarmInfo?.Farms?.FirstOrDefault(b => b.Id == farm.Id);
            if (toBeRemoved != null)
            {
                // A farm still named as ParentFarm by any field is kept and reported as
                // DUPLICATE_ENTRY, so a farm can be removed only after its fields are removed or
                // reassigned. Fields with no parent farm do not match, because of the
                // null-conditional.
                if (dataManager.FarmInfo.Fields.Any(x => x.ParentFarm?.Id == farm.Id))
                {
                    result = PendingOperationResult.DUPLICATE_ENTRY;
                }
                else
                {
                    dataManager.FarmInfo.RemoveFarmObject(FarmObjectType.FARM, toBeRemoved.Id);
                    result = PendingOperationResult.SUCCESS;
                }
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }

        public PendingOperationResult Select(IFarmOperation selectOperation, IDataManager dataManager)
        {
            // Changes nothing and returns LIST_CLEARED unconditionally.
            return PendingOperationResult.LIST_CLEARED;
        }

        public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            Farm.FarmObjects.Farm farm = updateIdOperation.Farm;
            PendingOperationResult result = PendingOperationResult.FAILURE;
            // GroupBy on the match predicate splits the farms into a true group and a false group.
            // Only a true group of two or more qualifies, and Skip(1) leaves the first match in
            // list order with its Id. For example, [F1(id1), F2(id1), F3(id1)] gives true:[F1, F2,
            // F3], so only F2 gets a new Guid in this call and F3 needs another.
            Farm.FarmObjects.Farm? duplicateFarm = dataManager.FarmInfo?.Farms?
            .GroupBy(t => t.Id == farm.Id)
            .FirstOrDefault(group => group.Key && group.Count() > 1)?
            .Skip(1)
            .FirstOrDefault();
            if (duplicateFarm != null)
            {
                // Both the new Id and the timestamp are generated here rather than taken from the
                // operation.
                duplicateFarm.Id = Guid.NewGuid();
                duplicateFarm.LastModifiedDate = DateTime.UtcNow;
                result = PendingOperationResult.SUCCESS;
                _logger.Info($"change duplicate Farm Id: [{duplicateFarm.Name}: {duplicateFarm.Id} ");
            }
            else
            {
                result = PendingOperationResult.NOT_FOUND;
            }
            return result;
        }
    }
}
