
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

using Common.Logging;
using Common.Tools;

using System;
using System.Linq;

namespace TormeVan.Core.Operations.FarmInfoObject;

/// <summary>
/// Perform operations (add, edit, remove) on the farm's Bin list.
/// </summary>
public class BinOperations : IBinOperations
{
    public ILog _logger;


    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BinOperations"/> class.
    /// </summary>
    public BinOperations(ILogProvider logProvider)
    {
        _logger = logProvider.GetLogger<BinOperations>();
    }

    #endregion


    #region IBinOperations

    /// <summary>
    /// Remove an existing object from the farm info.
    /// </summary>
    /// <param name="farmOperation">The operation with the object to remove.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult Remove(IFarmOperation farmOperation, IDataManager dataManager)
    {
        Bin bin = farmOperation.Bin;
        PendingOperationResult result = PendingOperationResult.Undefined;

        _logger.Info($"Removing Bin: [{bin.Name} ({bin.Id})]");

        var existingBin = dataManager.FarmInfo?.Bins?.FirstOrDefault(b => b.Id == bin.Id);

        if (existingBin != null)
        {
            dataManager.FarmInfo.RemoveFarmObject(FarmObjectType.Bin, existingBin.Id);
            result = PendingOperationResult.Completed;
        }
        else
        {
            // Also reached when FarmInfo or Bins is null.
            result = PendingOperationResult.NotFoundFailure;
        }


        return result;
    }

    public PendingOperationResult Add(IFarmOperation farmOperation, IDataManager dataManager)
    {
        Bin bin = farmOperation.Bin;
        PendingOperationResult result = PendingOperationResult.Undefined;

        _logger.Info($"Adding New Bin: [{bin.Name} ({bin.Id}) {nameof(Bin.VolumeCapacityBushels)} : {bin.VolumeCapacityBushels}]");

        // FarmInfo and Bins are dereferenced without null checks here, so both must exist. A
        // matching Id leaves the list unchanged.
        var exists = dataManager.FarmInfo.Bins.Any(b => b.Id == bin.Id);
        if (exists)
        {
            result = PendingOperationResult.AlreadyExists;
        }
        else
        {
            dataManager.FarmInfo.Bins.Add(bin);
            result = PendingOperationResult.Completed;
        }
        
        return result;
    }// end:  Add(...)

    /// <summary>
    /// Edit an existing object in the farm info.
    /// </summary>
    /// <param name="editOperation">The information to edit.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
    {
        Bin bin = editOperation.Bin;
        PendingOperationResult result = PendingOperationResult.Undefined;

        _logger.Info($"Editing Bin: [{bin.Name} ({bin.Id}) {nameof(Bin.VolumeCapacityBushels)} : {bin.VolumeCapacityBushels}]");

        var existingBin = dataManager.FarmInfo?.Bins?.FirstOrDefault(b => b.Id == bin.Id);

        if (existingBin != null)
        {
            // Only the name, modified date and capacity are copied. Other fields keep their stored
            // values.
            existingBin.Name = bin.Name;
            existingBin.LastModifiedDate = bin.LastModifiedDate;
            existingBin.VolumeCapacityBushels = bin.VolumeCapacityBushels;
            result = PendingOperationResult.Completed;
        }
        else
        {
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  Edit(...)

    public PendingOperationResult Select(IFarmOperation editOperation, IDataManager dataManager)
    {
        // Reports success without reading or changing the data.
        return PendingOperationResult.Completed;
    }// end:  Select(...)

    public PendingOperationResult Clear(IFarmOperation editOperation, IDataManager dataManager)
    {
        return PendingOperationResult.UnsupportedOperation;
    }// end:  Clear(...)


    /// <summary>
    /// Update details of an existing object in the farm info with a new Id.
    /// </summary>
    /// <param name="updateIdOperation">The information to edit.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
    {
        Bin bin = updateIdOperation.Bin;
        PendingOperationResult result = PendingOperationResult.Undefined;

        _logger.Info($"Editing Bin Id: [{bin.Name} ({updateIdOperation.Id}) => ({bin.Id})]");

        // The lookup uses the operation's Id, which is the current stored one, while bin.Id
        // carries the Id to assign.
        var existingBin = dataManager.FarmInfo?.Bins?.FirstOrDefault(b => b.Id.Equals(updateIdOperation.Id));

        if (existingBin != null)
        {
            existingBin.Id = bin.Id;
            existingBin.LastModifiedDate = bin.LastModifiedDate;
            result = PendingOperationResult.Completed;
        }
        else
        {
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  UpdateId(...)


    public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
    {
        Bin bin = updateIdOperation.Bin;
        PendingOperationResult result = PendingOperationResult.Undefined;

        // Groups the bins by whether their Id matches bin.Id, keeps the matching group only if it
        // holds two or more, then skips the first. With three bins sharing an Id, the second is
        // changed, the first keeps its Id, and the third needs another call.
        var existingBin = dataManager.FarmInfo?.Bins?
            .GroupBy(t => t.Id == bin.Id).Where(group => group.Key && group.Count() > 1)
                .FirstOrDefault()?.Skip(1).FirstOrDefault();

        if (existingBin != null)
        {
            // The duplicate gets a fresh Guid, and its timestamp is set here rather than taken
            // from the operation.
            existingBin.Id = Guid.NewGuid();
            existingBin.LastModifiedDate = DateTime.UtcNow;
            result = PendingOperationResult.Completed;
            // Logged after reassignment, so the Id shown is the new one.
            _logger.Info($"change duplicate Bin Id: [{bin.Name}: {existingBin.Id} ");
        }
        else
        {
            // Also returned when the Id is unique or when FarmInfo or Bins is null.
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  AssignNewId(...)
    #endregion
}
