using System.ComponentModel;
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using Farm = TormeVan.Farm;
namespace TormeVan.Core.Master;

/// <summary>
/// This is the master data manager interface, which manages the master data state, initializes the master data state from an 'offline' state, and saves it
/// to a file.
/// </summary>
public interface IMasterDataManager : INotifyPropertyChanged, IDataManager
{
    /// <summary>
    /// This method is intended to be used to update the master data with the ActiveTruckId, ActiveBinId,
    /// ActiveFieldId and ActiveCropId (from the controller), thus allowing the master data manager to know it's "last used" state.
    /// </summary>
    Task InitializeFarmInfoFromFile();

    /// <summary>
    /// Initializes the unloads from the local UUF files.
    /// </summary>
    Task InitializeUnloadsFromFile();

    /// <summary>
    /// Initializes the transfers from the local UUF files.
    /// </summary>
    Task InitializeTransfersFromFile();

    /// <summary>
    /// This method is intended to be called after pulling all unloads from the controller (UNLOAD0-15), or when
    /// a new configuration is loaded to check if unloads from a previously applied configuration still exist or are new to the configuration
    /// and then adds them to the resend_unloads.txt file.
    /// <returns>a boolean whether there were updates found in the updated UUFs.</returns>
    /// </summary>
    Task<bool> UpdateUnloadsFromFiles();

    /// <summary>
    /// Loads unloads without UEFs, deletes pending.bin, and clears the resend_unloads.txt file
    /// </summary>
    Task LoadUnloadsWithoutUefs();

    /// <summary>
    /// This method populates the information about pending operation errors and whether or not there is a cart id error.
    /// </summary>
    void PopulatePendingOperationInfo();

    /// <summary>
    /// Executes all pending operations
    /// </summary>
    /// <param name="readOnlyPendingActive">Whether or not the read only pending file is currently active</param>
    /// <returns> Whether or not the pending operations execution was successful</returns>
    Task<bool> ExecutePendingOperations(bool readOnlyPendingActive);

    /// <summary>
    /// Try to load the master data file from it's temporary indexed state if it was modified (if it differs from the md5 checksum on the controller and it's corresponding temporary file copy of the specified index).
    /// </summary>
    /// <param name="file">The master data file to evaluate for changes</param>
    /// <param name="index">the index of the file to update (such as UNLOAD(0)...UNLOAD(15))</param>
    /// <returns>True if the file was modified and it was updated from the temporary file, false otherwise.</returns>
    Task<bool> TryUpdateFromTemporaryFile(MasterDataFile file, int index);

    /// <summary>
    /// Try to load the master data file from it's temporary state if it was modified (if it differs from the md5 checksum on the controller and it's corresponding temporary file copy).
    /// </summary>
    /// <param name="file">The master data file to evaluate for changes</param>
    /// <returns>True if the file was modified and it was updated from the temporary file, false otherwise.</returns>
    Task<bool> TryUpdateFromTemporaryFile(MasterDataFile file);

    /// <summary>
    /// Raise the property changed events for commonly updated properties so that they can be displayed/updated within the UI. This is
    /// to be used when initializing the master data.
    /// </summary>
    void RaisePropertyChangedEvents();

    /// <summary>
    /// Initializes the CRC check file (The CRC checks on the controller) and retrieves it from the controller
    /// to utilize the stored values for CRC checks when pulling master data files.
    /// </summary>
    Task InitializeCrcCheckFile();

    /// <summary>
    /// True if the current master data files have not yet been migrated to support guids.
    /// </summary>
    bool GuidMigrationNotDone { get; }

    /// <summary>
    /// Adds (appends) unloads from the UEF files on the controller, ignoring duplicate unloads from UUF files and UEF files that have already been
    /// appended.
    /// </summary>
    Task<bool> AddUnloadsFromUefFiles();

    /// <summary>
    /// Initializes the farm objects such as Bin, Crop, Field, Truck, etc. to an instance where all IsActive flags are
    /// false.
    /// </summary>
    void InitializeActiveFarmObjects();

    /// <summary>
    /// Checks the local copy of farminfo to see if there are duplicate farm objects such as 'Corn' crops, or two fields with the same guid
    /// </summary>
    /// <returns> A boolean value indicating if duplicates are found.</returns>
    bool HasDuplicateFarmObjects();

    /// <summary>
    /// Removes any duplicate farm objects from the farm info object data.
    /// </summary>
    Task RemoveDuplicateFarmInfoObjects();
}
