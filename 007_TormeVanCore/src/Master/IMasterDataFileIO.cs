using RenviRio.FileOperations;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;

namespace TormeVan.Core.Master;

/// <summary>
/// Encapsulates the I/O operations needed for reading/pulling from the Android device, the controller, and for writing/pushing operations 
/// for master data files of all types to the controller.
/// </summary>
public interface IMasterDataFileIO : IDataFileIO
{
    /// <summary>
    /// Checks if the specified Master data file exists on the android device
    /// </summary>
    /// <param name="typeToOpen">the file to check</param>
    Task<bool> CheckDataFileExists(MasterDataFile typeToOpen);

    /// <summary>
    /// Checks if the specified indexed Master data file exists on the android device (such as UNLOAD(0), RESTORE.4, etc.)
    /// </summary>
    /// <param name="typeToOpen">the file to check</param>
    /// <param name="index">the index of the indexed file (such as UNLOAD(0), RESTORE.4, etc.)</param>
    Task<bool> CheckDataFileExists(MasterDataFile typeToOpen, int index);

    /// <summary>
    /// Gets the list of file names associated with each Master Data File type that has an index (such as UNLOAD,
    /// HISTORY, etc.).
    /// </summary>
    /// <param name="type">The master data file type to get the list for.</param>
    /// <returns>The list of file names.</returns>
    List<string> GetFileNamesForMasterDataFileType(MasterDataFile type);

    /// <summary>
    /// Extracts the unload file indexes listed in the resend_unloads.txt file.
    /// </summary>
    /// <returns>The list of indexes found in the file.</returns>
    List<int> ExtractIndexesFromResendUnloadsTxt();

    /// <summary>
    /// Checks if the temporary Master data file exists
    /// </summary>
    /// <param name="file">The specified file to check if the file exists</param>
    Task<bool> CheckTemporaryDataFileExists(MasterDataFile file);

    /// <summary>
    /// Checks if the specified indexed temporary Master data file exists on the android device (such as UNLOAD(0), RESTORE.4, etc.)
    /// </summary>
    /// <param name="file">the file to check</param>
    /// <param name="index">the index of the indexed file (such as UNLOAD(0), RESTORE.4, etc.)</param>
    Task<bool> CheckTemporaryDataFileExists(MasterDataFile file, int index);

    /// <summary>
    /// Opens a master data file for reading
    /// </summary>
    /// <param name="typeToOpen">the file type to open (as a stream)</param>
    /// <returns>The stream that represents opening the file.</returns>
    Task<Stream> OpenDataFile(MasterDataFile typeToOpen);

    /// <summary>
    ///  Opens a master data file by index for reading
    /// </summary>
    /// <param name="typeToOpen">the file type to open (as a stream)</param>
    /// <param name="index">the index of the indexed file (such as UNLOAD(0), RESTORE.4, etc.)</param>
    /// <returns>The stream that represents opening the file.</returns>
    Task<Stream> OpenDataFile(MasterDataFile typeToOpen, int index);

    /// <summary>
    /// Reads a data file back as an object; null when it is missing or empty.
    /// </summary>
    Task<T> ReadDataFile<T>(MasterDataFile typeToRead) where T : class;

    /// <summary>
    /// Opens a master temporary data file for reading
    /// </summary>
    /// <param name="dataFileType">the file type to open (as a stream)</param>
    /// <returns>The stream that represents opening the file.</returns>
    Task<Stream> OpenTemporaryDataFile(MasterDataFile dataFileType);

    /// <summary>
    ///  Opens a master tempory data file by index for reading
    /// </summary>
    /// <param name="dataFileType">the file type to open (as a stream)</param>
    /// <param name="index">the index of the indexed file (such as UNLOAD(0), RESTORE.4, etc.)</param>
    /// <returns>The stream that represents opening the file.</returns>
    Task<Stream> OpenTemporaryDataFile(MasterDataFile dataFileType, int index);

    /// <summary>
    /// Updates the #LAST_SELECTED_MASTER_FOLDER{} file on the android device with the specified master data
    /// folder name, so that when the APP initializes again, it knows which master data folder to use.
    /// </summary>
    /// <param name="masterDataFolderName">The master data files folder name (such as: 'd67844a8841-4da0-86d8-7c63214d6649'</param>
    Task SetSelectedMasterDataDirectory(string masterDataFolderName);

    /// <summary>
    /// Pushes the UseCrc file to the controller indicating if crc checking is enabled,
    /// which it is only enabled if the hardware supports it.
    /// </summary>
    Task<ControllerFileOperationResultData> PushUseCrcFileToController();

    /// <summary>
    /// Pushes the DE_DIRT (farm info data file) to the controller
    /// </summary>
    Task<ControllerFileOperationResultData> PushFarmInfoToController();
    
    /// <summary>
    /// Pushes indexed unload (UNLOAD(0), UNLOAD(1), etc) files to the controller.
    /// </summary>
    /// <param name="indexesToPush">the list of indexes to push, such as 0, 1, 2, etc</param>
    /// <returns> A list of ControllerFileOperationResultData that the result of each push operation.</returns>
    Task<List<ControllerFileOperationResultData>> PushUnloadsToController(List<int> indexesToPush);
    
    /// <summary>
    /// Pushes the TRANSFER(0) (transfer data file) to the controller
    /// </summary>
    /// <returns>The results of the operation including information such as the success state of the operation.</returns>
    Task<ControllerFileOperationResultData> PushTransfersToController();



    /// <summary>
    /// Pull the DE_DIRT file (farm info) from the controller to the local storage on the device.
    /// </summary>
    /// <returns>The results of the operation including information such as the success state of the operation.</returns>
    Task<ControllerFileOperationResultData> PullFarmInfoFromController();

    /// <summary>
    /// Pulls the HOUR_SETTING, UPDATE, or PARAM depending on the block of EEPROM specified in the <paramref name="block"/>
    /// parameter.
    /// </summary>
    /// <param name="block">The block of eeprom specified (HOUR_SETTING, PARAM, UPDATE, or other)</param>
    /// <returns>The results of the operation including information such as the success state of the operation.</returns>
    Task<ControllerFileOperationResultData> PullConfigFileFromController(EepromBlock block);
    
    /// <summary>
    /// Pull the missing unload logs from the controller. Missing is determined based on the logs saved on the device
    /// and based on the UUF files downloaded.
    /// </summary>
    Task<List<ControllerFileOperationResultData>> PullMissingUnloadEventLogsFromController();
    
    /// <summary>
    /// Pulls the list of files of a specific type (determined by the file extension that is .eef, .wef, .udf, etc.)
    /// from the log directory on the controller, given the full list of files in the _log directory. Uses the retry
    /// attempts and delay found within the <see cref="NumberOfRetriesAndDelay"/> class when attempting to get a lock
    /// on the file to pull it from the controller.
    /// </summary>
    /// <returns>A list of resulting operations that include the extra information abuot the file operation result including the file data.</returns>
    Task<List<ControllerFileOperationResultData>> PullDebugLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken);

    /// <summary>
    /// Pulls the list of unload log files (UVF) from the log directory on the controller. Uses the retry
    /// attempts and delay found within the <see cref="NumberOfRetriesAndDelay"/> class when attempting to get a lock
    /// on the file to pull it from the controller.
    /// </summary>
    /// <returns>A list of resulting operations that include the extra information abuot the file operation result including the file data.</returns>
    Task<List<ControllerFileOperationResultData>> PullUnloadLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken);
    /// <summary>
    ///  Pulls the list of weight logs files (WVF) from the log directory on the controller. Uses the retry
    /// attempts and delay found within the <see cref="NumberOfRetriesAndDelay"/> class when attempting to get a lock
    /// on the file to pull it from the controller.
    /// </summary>
    /// <returns>A list of resulting operations that include the extra information abuot the file operation result including the file data.</returns>
    Task<List<ControllerFileOperationResultData>> PullWeightLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken);

    /// <summary>
    /// Pulls the list of Auger logs files (AVF) from the log directory on the controller. Uses the retry
    /// attempts and delay found within the <see cref="NumberOfRetriesAndDelay"/> class when attempting to get a lock
    /// on the file to pull it from the controller.
    /// </summary>
    /// <returns>A list of resulting operations that include the extra information abuot the file operation result including the file data.</returns>
    Task<List<ControllerFileOperationResultData>> PullAugerLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken);
    
    /// <summary>
    /// Pulls the list of drive logs files (DVF) from the log directory on the controller. Uses the retry
    /// attempts and delay found within the <see cref="NumberOfRetriesAndDelay"/> class when attempting to get a lock
    /// on the file to pull it from the controller.
    /// </summary>
    /// <returns>A list of resulting operations that include the extra information abuot the file operation result including the file data.</returns>
    Task<List<ControllerFileOperationResultData>> PullDriveLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken);
    
    /// <summary>
    /// Pulls the list of generic logs files (GVF) from the log directory on the controller. Uses the retry
    /// attempts and delay found within the <see cref="NumberOfRetriesAndDelay"/> class when attempting to get a lock
    /// on the file to pull it from the controller.
    /// </summary>
    /// <returns>A list of resulting operations that include the extra information abuot the file operation result including the file data.</returns>
    Task<List<ControllerFileOperationResultData>> PullGenericLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken);
    
    /// <summary>
    /// Pulls all the unload event log files 
    /// </summary>
    Task<Dictionary<int, ControllerFileOperationResultData>> PullUnloadsFromController();
    
    /// <summary>
    /// Pulls legacy unloadfile from the controller from UNLOAD*.DAT 
    /// </summary>
    /// <returns>A ControllerFileOperationResultData containing the information about the opperation that took place.</returns>
    Task<ControllerFileOperationResultData> PullLegacyUnloadFileFromController();

    /// <summary>
    /// Pulls the transfers from the controller
    /// </summary>
    /// <returns>A ControllerFileOperationResultData containing the information about the opperation that took place.</returns>
    Task<ControllerFileOperationResultData> PullTransfersFromController();
    
    /// <summary>
    /// Pulls the USE_CRC file from the controller.
    /// </summary>
    /// <returns>A ControllerFileOperationResultData containing the information about the opperation that took place.</returns>
    Task<ControllerFileOperationResultData> PullUseCrcFromController();
    
    /// <summary>
    /// Pulls the RESEND_UNLOADS.TXT file from the controller.
    /// </summary>
    /// <returns>A ControllerFileOperationResultData containing the information about the opperation that took place.</returns>
    Task<ControllerFileOperationResultData> PullResendUnloadsTxtFromController();

    /// <summary>
    /// Copy the DE_DIRT, TRANSFER*, RESEND_UNLOADS.TXT, and UNLOAD(..) files from the Android device root into the ARCHIVE_TEMP
    /// folder for data migration purposes.
    /// </summary>
    Task CopyMasterArchiveDataToArchiveTemp();

    /// <summary>
    /// Removes all UEF files from the controller
    /// </summary>
    /// <returns>the results of the removal request.</returns>
    Task<List<ControllerFileOperationResultData>> RemoveUefFilesFromController();
    
    /// <summary>
    /// Removes all unload (UNLOAD(...)) files from the controller
    /// </summary>
    /// <returns>the results of the removal request.</returns>
    Task<List<ControllerFileOperationResultData>> RemoveUnloadsFilesFromController();
    
    /// <summary>
    /// Removes the legacy unload files from the controller (UNLOAD*.DAT) files.
    /// </summary>
    /// <returns>The results of the removal request.</returns>
    Task<ControllerFileOperationResultData> RemoveLegacyUnloadFileFromController();

    /// <summary>
    /// Removes all UEF files from the local android device
    /// </summary>
    Task RemoveLocalUefFiles();

    /// <summary>
    /// Checks if the masterData folder exists based upon the folder name provided.
    /// </summary>
    /// <param name="masterDataFolderName">Gets the master data folder name (such as: 2024.1.0.0)</param>
    Task<bool> MasterDataDirectoryExists(string masterDataFolderName);

    /// <summary>
    /// Creates the master data directory on the android device.
    /// </summary>
    /// <param name="masterDataFolderName">The name of the update data directory to create (Version NUmber _ date & time created (such as: 2024.1.0.0_6_26_2024-10-30).</param>
    Task CreateMasterDataDirectory(string masterDataFolderName);

    /// <summary>
    /// Checks if any UEF files are saved locally on the device.
    /// </summary>
    Task<bool> UefFilesExists();

    /// <summary>
    /// Retrieves unload data from both UEF files and indexed unload files.
    /// </summary>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a list of tuples,
    /// where each tuple consists of a <see cref="FileInformation"/> object and a <see cref="MemoryStream"/>.
    /// </returns>
    /// <exception cref="Exception">
    /// Thrown when an error occurs while calling the method.
    /// </exception>
    Task<List<(FileInformation, MemoryStream)>> GetUnloadDataFromFiles();

    /// <summary>
    /// Retrieves the restore data list with information about both complete and incomplete
    /// data sets. A complete dataset has the matching _UNLOAD*.DAT as well as the .model file.
    /// </summary>
    /// <returns>
    /// A Task that represents the asynchronous operation.
    /// The task result contains a list of RestoreData objects.
    /// </returns>
    Task<IList<RestoreData>> GetRestoreDataList();


    /// <summary>
    /// Removes all local unloads from the android device's local file system.
    /// </summary>
    Task RemoveLocalUnloads();

    /// <summary>
    /// Removes all local transfers from the android device's local file storage
    /// </summary>
    Task RemoveLocalTransfers();

    /// <summary>
    /// Removes the local pending file from the Android device file system.
    /// </summary>
    Task RemoveLocalPending();

    /// <summary>
    /// Removes the local resend_unloads.txt file from the local android file system
    /// </summary>
    Task RemoveLocalResendUnloads();

    /// <summary>
    /// Saves the current local restore data to a supplied new controller path.
    /// </summary>
    /// <returns> A value indicating whether the operation was successful. </returns>
    Task<bool> SaveCurrentRestoreData();

    /// <summary>
    /// This moves the local legacy unload file (UNLOAD*.DAT) into the data migration folder for the future (V9.*)
    /// to migrate data using customers legacy versions that have this file format
    /// </summary>
    /// <returns> A value indicating whether the operation was successful. </returns>
    bool RenameLocalLegacyUnloadFile();
    
    /// <summary>
    /// This method mimics how the controller determines which unload files to add to the resend_unloads.txt
    /// file if the legacy file doesn't exist.
    /// </summary>
    /// <returns>The list of file indexes to add to resend_unloads.txt, if the condition block expands</returns>
    Task<List<Tuple<int, DateTime>>> DetermineUnloadFileIndexesToPull();


    /// <summary>
    /// Pushes restore .dat and .model files to controller that belong to the restore point represented by
    /// the <see cref="RestoreData"/> object passed .
    /// </summary>
    Task<List<ControllerFileOperationResultData>> PushRestoreFilesToController(RestoreData selectedRestoreData);
    
    /// <summary>
    /// True if the Crc files have been created, false otherwise. These are created when the file sync is complete
    /// during startup of the application. These files are generated at startup, provided the hardware supports it.
    /// This is set to false at startup.
    /// </summary>
    bool IsCrcFilesCreated { get; }

    /// <summary>
    /// Raised when the checksum is calculated and stored for a file stored on the device
    /// </summary>
    event EventHandler<MasterdataCrcUpdatedEventArgs> MasterDataCrcUpdated;

    /// <summary>
    /// Loads the CRC checksum for a master data file stored on the android device.
    /// </summary>
    /// <param name="type">The master data file to get the CRC value for.</param>
    /// <returns>The CRC of the Master Data file (stored locally on the android device.</returns>
    Task<uint> LoadCrcChecksumForMasterDataFile(MasterDataFile type);

    /// <summary>
    /// Event raised when a file is pulled from the controller.
    /// </summary>
    event EventHandler<ControllerFilePulledEventArgs> ControllerFilePulled;

    /// <summary>
    /// Event raised when a file is being pulled from the controller.
    /// </summary>
    event EventHandler<ControllerFilePullingEventArgs> ControllerFilePulling;

    /// <summary>
    /// Event raised upon completion of the controller file listing operation.
    /// </summary>
    event EventHandler<ListDirectoryResultEventArgs> ControllerFileListingComplete;
}
