/*
 * Applies pending truck operations to the truck list in the data manager's FarmInfo, returning a
 * PendingOperationResult for each. Most methods read the operation's Truck, find a stored truck by
 * Id and change that stored object in place, reporting DoesntExist when nothing matches; Add
 * instead reports AlreadyExists for a known Id. Clear starts a new load by issuing fresh
 * TruckloadIds, and AssignNewId gives a duplicate-Id truck its own Id. The class keeps no state of
 * its own apart from the logger.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using System;
using System.Linq;

namespace TormeVan.Core.Operations.FarmInfoObject
{
    public class TruckOperations : ITruckOperations
    {
        /// <summary>
        /// Set once from the injected provider and used only for info messages.
        /// </summary>
        ILog _logger;
        public TruckOperations(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<TruckOperations>();
        }
        #region Farm info operations

        public PendingOperationResult Add(IFarmOperation farmOperation, IDataManager dataManager)
        {
            var truck = farmOperation.Truck;
            PendingOperationResult addOperationResult = PendingOperationResult.Failure;
            _logger.Info($"Adding New Truck: [{truck.Name} ({truck.Id}) {nameof(truck.WeightCapacityKg)} : {truck.WeightCapacityKg}]");

            // Duplicates are detected by Id alone, so an incoming truck with a known Id is neither
            // added nor merged into the stored one.
            if (dataManager.FarmInfo.Trucks.Any(t => t.Id == truck.Id))
            {
                addOperationResult = PendingOperationResult.AlreadyExists;
            }
            else
            {
                dataManager.FarmInfo.Trucks.Add(truck);
                addOperationResult = PendingOperationResult.Success;
            }

            return addOperationResult;
        }
        public PendingOperationResult Clear(IFarmOperation farmOperation, IDataManager dataManager)
        {
            var truck = farmOperation.Truck;
            PendingOperationResult ClearOperationResult = PendingOperationResult.Failure;
            _logger.Info($"Clearing Truck: [{truck.Name} ({truck.Id})  : {truck.AccumulatedWeightKg}/{truck.WeightCapacityKg}]");
            // When the incoming truck has a ParentId, that truck is cleared instead of one
            // matching its own Id; for example ParentId A and Id B clears truck A.
            var existingTruck = dataManager.FarmInfo.Trucks.FirstOrDefault(t => t.Id == (truck.ParentId ?? truck.Id));
            if (existingTruck != null)
            {
                // Only TruckloadId and LastModifiedDate change here; AccumulatedWeightKg is not
                // touched, so the weight logged next is the stored value.
                existingTruck.TruckloadId = Guid.NewGuid();
                existingTruck.LastModifiedDate = DateTime.UtcNow;
                _logger.Info($"[Clear Truck Weight] Now Update {existingTruck.Name} with new TruckloadId {existingTruck.TruckloadId} ");
                _logger.Info($"[Clear Truck Weight] {existingTruck.Name} with  weight:{existingTruck.AccumulatedWeightKg}");
                // A null Compartments list makes the comparison false, so null and empty lists
                // both skip the loop.
                if (existingTruck.Compartments?.Count > 0)
                {
                    for (int i = 0; i < existingTruck.Compartments.Count; i++)
                    {
                        var compartment = existingTruck.Compartments[i];
                        // Each compartment gets its own new Guid, different from the truck's and
                        // from every other compartment's.
                        compartment.TruckloadId = Guid.NewGuid();
                        compartment.LastModifiedDate = DateTime.UtcNow;
                        _logger.Info($"[Clear Compartment Weight] Now Update {compartment.Name} with new TruckloadId {compartment.TruckloadId} ");
                        _logger.Info($"[Clear Compartment Weight] {compartment.Name} with  weight:{compartment.AccumulatedWeightKg}");
                    }
                }

                ClearOperationResult = PendingOperationResult.Success;
            }
            else
            {
                ClearOperationResult = PendingOperationResult.DoesntExist;
            }
            return ClearOperationResult;
        }

        public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            var truck = updateIdOperation.Truck;
            PendingOperationResult resultupdateId = PendingOperationResult.Failure;
            _logger.Info($"Editing Truck: [{truck.Name} ({truck.Id}) {nameof(truck.TruckloadId)} : {truck.TruckloadId}, {nameof(truck.WeightCapacityKg)} : {truck.WeightCapacityKg}]");

            // The stored truck is found by the operation's Id, not by the truck's Id, and then
            // renamed; an operation Id X with truck Id Y turns stored truck X into Y.
            var existingTruck = dataManager.FarmInfo?.Trucks?.FirstOrDefault(t => t.Id.Equals(updateIdOperation.Id));
            if (existingTruck != null)
            {
                existingTruck.Id = truck.Id;
                // The timestamp comes from the incoming truck rather than the current UTC time
                // that Clear uses.
                existingTruck.LastModifiedDate = truck.LastModifiedDate;
                resultupdateId = PendingOperationResult.Success;
            }
            else
            {
                resultupdateId = PendingOperationResult.DoesntExist;
            }

            return resultupdateId;
        }

        public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
        {
            var truck = editOperation.Truck;

            PendingOperationResult addOperationResult = PendingOperationResult.Failure;
            _logger.Info($"Editing Truck: [{truck.Name} ({truck.Id}) {nameof(truck.TruckloadId)} : {truck.TruckloadId}, {nameof(truck.WeightCapacityKg)} : {truck.WeightCapacityKg}]");

            // A null FarmInfo or Trucks list yields null here and so returns DoesntExist.
            var existingTruck = dataManager.FarmInfo?.Trucks?.FirstOrDefault(t => t.Id == truck.Id);
            if (existingTruck != null)
            {
                // Only the fields below are copied; Id, ParentId and AccumulatedWeightKg keep
                // their stored values.
                existingTruck.Name = truck.Name;

                existingTruck.TruckloadId = truck.TruckloadId;
                existingTruck.LastModifiedDate = truck.LastModifiedDate;

                existingTruck.WeightCapacityKg = truck.WeightCapacityKg;

                existingTruck.WeightAlarm1Kg = truck.WeightAlarm1Kg;
                existingTruck.WeightAlarm2Kg = truck.WeightAlarm2Kg;
                existingTruck.WeightAlarm3Kg = truck.WeightAlarm3Kg;
                existingTruck.WeightAlarm4Kg = truck.WeightAlarm4Kg;
                // Compartments are replaced only when the edit supplies a list; an edit with null
                // compartments leaves the stored compartments as they are.
                if (truck.Compartments != null)
                {
                    existingTruck.Compartments = truck.Compartments;
                }
                addOperationResult = PendingOperationResult.Success;
            }
            else
            {
                addOperationResult = PendingOperationResult.DoesntExist;
            }

            return addOperationResult;
        }

        public PendingOperationResult Remove(IFarmOperation farmOperation, IDataManager dataManager)
        {
            var truck = farmOperation.Truck;
            PendingOperationResult removeOperationResult = PendingOperationResult.Failure;
            _logger.Info($"Removing Truck: [{truck.Name} ({truck.Id})]");

            var existingTruck = dataManager.FarmInfo?.Trucks?.FirstOrDefault(t => t.Id == truck.Id);
            if (existingTruck != null)
            {
                // Removal goes through FarmInfo.RemoveFarmObject by type and Id rather than by
                // taking the truck out of the list here.
                dataManager.FarmInfo.RemoveFarmObject(FarmObjectType.truck, existingTruck.Id);
                removeOperationResult = PendingOperationResult.Success;
            }
            else
            {
                removeOperationResult = PendingOperationResult.DoesntExist;
            }

            return removeOperationResult;
        }


        public PendingOperationResult Select(IFarmOperation editOperation, IDataManager dataManager)
        {
            // Changes nothing and returns Success whatever the input.
            return PendingOperationResult.Success;
        }

        public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            var truck = updateIdOperation.Truck;
            PendingOperationResult resultupdateId = PendingOperationResult.Failure;

            // GroupBy splits the trucks into those whose Id equals the operation's and the rest;
            // the matching group is used only when it holds two or more, and Skip(1) leaves the
            // first copy's Id alone. With three trucks sharing Id A, only the second is renamed
            // per call.
            var existingTruck = dataManager.FarmInfo?.Trucks?
                .GroupBy(t => t.Id == truck.Id)
                .FirstOrDefault(group => group.Key && group.Count() > 1)?
                .Skip(1)
                .FirstOrDefault();
            if (existingTruck != null)
            {
                existingTruck.Id = Guid.NewGuid();
                existingTruck.LastModifiedDate = DateTime.UtcNow;
                resultupdateId = PendingOperationResult.Success;
                // The Id logged here is the newly generated one, not the duplicate it replaced.
                _logger.Info($"change duplicate Truck Id: [{existingTruck.Name}: {existingTruck.Id} ");
            }
            else
            {
                resultupdateId = PendingOperationResult.DoesntExist;
            }

            return resultupdateId;
        }

        #endregion
    }
}
