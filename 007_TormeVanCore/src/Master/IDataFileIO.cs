using TormeVan.Common.Enums;

namespace TormeVan.Core.Master;

/// <summary>
/// This interface is intended to be used to encapsulate the IO operations revolving around the data files
/// such as DE_DIRT, UNLOAD(0), etc... For reading, writing, deleting, and backing up local data files.
/// </summary>
public interface IDataFileIO
{
    /// <summary>
    /// Save (or write) a data file to the local android file system
    /// </summary>
    /// <param name="typeToSave">enum type for which file to save (DE_DIRT, UNLOAD, RESEND_UNLOADS_TXT, etc)</param>
    /// <param name="dataInstance">the object containing the data for the given file. This more than likely will be an instance of <see cref="Farm.FarmObjects.FarmInfo"/>, or a list of unloads/transfers</param>
    /// <typeparam name="T">the type of the <paramref name="dataInstance"/> to save.</typeparam>
    Task SaveDataFile<T>(MasterDataFile typeToSave, T dataInstance);

    /// <summary>
    /// Save (or write) an indexed data file to the local android file system
    /// </summary>
    /// <param name="typeToSave">enum type for which file to save (DE_DIRT, UNLOAD, RESEND_UNLOADS_TXT, etc)</param>
    /// <param name="dataInstance">the object containing the data for the given file. This more than likely will be an instance of <see cref="Farm.FarmObjects.FarmInfo"/>, or a list of unloads/transfers</param>
    /// <param name="index">the index associated with the file, such as UNLOAD(0), RESTORE.3, etc.</param>
    /// <typeparam name="T">the type of the <paramref name="dataInstance"/> to save.</typeparam>
    Task SaveDataFile<T>(MasterDataFile typeToSave, T dataInstance, int index);

    /// <summary>
    /// Copy the data, DE_DIRT file to the DE_DIRT_BAK file to back it up. The back up contents of DE_DIRT_BAK will be
    /// over written with each call to this method.
    /// </summary>
    /// <param name="typeToBackup">The type of data file to backup (such as DE_DIRT)</param>
    void BackupDataFile(MasterDataFile typeToBackup);

    /// <summary>
    /// Copy the data of the specified indexed data file to it's associated "bak" indexed file to back it up. The back up contents of DE_DIRT_BAK will be
    /// over written with each call to this method.
    /// </summary>
    /// <param name="typeToBackup">The type of data file to backup (such as DE_DIRT)</param>
    /// <param name="index">the index assocated with the data type, such as UNLOAD(0), RESTORE.5, etc.</param>
    void BackupDataFile(MasterDataFile typeToBackup, int index);

    /// <summary>
    /// Restore the DE_DIRT file from the data in DE_DIRT_BAK.
    /// </summary>
    /// <param name="typeToRestore">the type of master data file type to restore, such as DE_DIRT</param>
    void RestoreBackupDataFile(MasterDataFile typeToRestore);

    /// <summary>
    /// Restore the a specified indexed DE_DIRT file from the data in corresponding "bak" file of the specified index.
    /// </summary>
    /// <param name="typeToRestore">the type of master data file type to restore, such as DE_DIRT</param>
    /// <param name="index">the specific index to restore</param>
    void RestoreBackupDataFile(MasterDataFile typeToRestore, int index);
}
