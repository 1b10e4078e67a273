using TormeVan.Core.DataModels;
using TormeVan.Core.PendingOperationManagement;
using FarmInfo = TormeVan.Farm.FarmObjects.FarmInfo;

namespace TormeVan.Core.Master;

/// <summary>
/// Provides access to the master data file, as well as a copy of the master data file stored locally (cache)
/// </summary>
public interface IDataManager
{
    /// <summary>
    /// This event is raised once the logic is completed for an operation.
    /// This is useful for UI pages that have to deal with file locking and
    /// multiple UI pages attempting to execute file i/o operations at the same time.
    /// </summary>
    event EventHandler<OperationExecutedEventArgs> OperationExecuted;

    /// <summary>
    /// Gets an instance of the interface encapsulating the IO operations revolving around the data files
    /// such as DE_DIRT, UNLOAD(0), etc...
    /// </summary>
    IDataFileIO DataFileIO { get; }

    /// <summary>
    /// The cached/local instance of unloads.
    /// </summary>
    SplitUnloadsDictionary Loads { get; }
    
    /// <summary>
    /// List of all Unloads (ILoad) that are to be shown to the user. Populated on application start or refresh.
    /// </summary>
    List<Farm.FarmObjects.ILoad> ViewableUnloads { get; }
    
    /// <summary>
    /// List of all the cached BinTransfer objects.
    /// </summary>
    List<Farm.FarmObjects.BinTransfer> Transfers { get; }
    
    /// <summary>
    /// List of all Transfers that are to be shown to the user. Populated on application start or refresh.
    /// </summary>
    List<Farm.FarmObjects.BinTransfer> ViewableTransfers { get; }
    
    /// <summary>
    /// The cached/local instance of the farm info file
    /// </summary>
    FarmInfo FarmInfo { get; }

    /// <summary>
    /// Calling this method will perform a sync operation to add the operation to save unloads to the DE_DIRT file ("cid-sid.txt")
    /// on the controller.
    /// </summary>
    /// <param name="unloads">the list of unloads to save.</param>
    Task AddUnloadsToUnloadList(List<Farm.FarmObjects.ILoad> unloads);

    /// <summary>
    /// Calling this method with a list of updated unloads (with the same guid / unload id) will update the unload data locally.
    /// </summary>
    /// <param name="unloads">A list of unloads that have been edited and should be updated in the list of unloads.</param>
    Task UpdateUnloadsInUnloadList(List<Farm.FarmObjects.ILoad> unloads);

    /// <summary>
    /// Calling this method will save the transfers to the DE_DIRT (cid-sid.txt) file on the controller.
    /// </summary>
    /// <param name="transfers">the list of transfers to save to the file</param>
    Task AddTransfersToTransferList(List<Farm.FarmObjects.BinTransfer> transfers);

    /// <summary>
    /// Calling this method with a specified unload that matches the id of the unload to be deleted will
    /// remove the unload from the unloads list, and it will no longer appear. The process of saving is an async
    /// process.
    /// </summary>
    /// <param name="unloadToDelete">the unload to delete</param>
    Task MarkUnloadAsDeleted(Farm.FarmObjects.ILoad unloadToDelete);

    /// <summary>
    /// Calling this method will mark the file as deleted (sets the weight values to 0.4, sets the mass to 0.4 on the
    /// the updated unload list, and it will no longer appear. The process of saving is an async
    /// process.
    /// </summary>
    /// <param name="transferToDelete">The transfer to mark as deleted.</param>
    Task MarkTransferAsDeleted(Farm.FarmObjects.BinTransfer transferToDelete);

    /// <summary>
    /// Updates the AccumulatedWeight property on the active (current) bins (adds the value of the last completed bin transfer
    /// or weighted unload to the accumulated weight). Also sets the LastAccumulatedWeight property on the bin to the same weight.
    /// This power should be saved to the controller eeprom as soon as possible so that it is protected.
    /// </summary>
    Task UpdateAccumulatedWeights();

    /// <summary>
    /// Update the controller IDs stored on the controller (on the Android device eeprom) for the farm III data
    /// whenever the active bin, field, crop, or truck is updated. Those inforamation pieces are store with each unload
    /// and transfer, and this updates it when the active bin or field changes.
    /// </summary>
    /// <param name="newActiveCropId">The new guid of the activated crop</param>
    /// <param name="newActiveFieldId">The new guid of the activated field</param>
    /// <param name="newActiveTruckId">The new guid of the activated truck</param>
    /// <param name="newActiveBinId">The new guid of the activated bin</param>
    void UpdateActiveControllerInfo(Guid newActiveCropId, Guid newActiveFieldId, Guid newActiveTruckId,
            Guid newActiveBinId);

    /// <summary>
    /// Updates the active controller info based on the ids stored in the local copy of the farminfo file.
    /// </summary>
    void UpdateActiveControllerInfo();
}
