/*
 * Contract for the disk and controller work behind archiving: converting files into an archive
 * object or archive files, writing an archive to named data and header files, listing a cart's
 * archive headers, and loading or updating one archive. Archives are looked up by cart GUID plus
 * close date and time, and a temp folder can be cleared and its archive moved into the folder for
 * that close date. Most methods return a bool result. The three Task<bool> methods cover backing
 * up current data, downloading active data from the controller and copying local archive data into
 * the temp folder.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Farm.FarmObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public interface IArchiveFileIOService
    {
        Archive ConvertFilesToArchiveObject(string archiveDirectory, long cartGuid, ArchiveResult archiveResult);
        List<ArchiveHeader> GetArchiveHeadersForCart(long cartGuid);
        ArchiveData LoadArchiveData(long cartGuid, DateTime closeDateTimeUtc);
        bool WriteArchiveToFile(Archive archive, string directory, string dataFileName, string headerFileName);
        bool ClearTempFolder();
        string GetArchiveTempPath();
        string GetArchivePathWithCloseDate(long cartGuid, DateTime closeDateTime);
        bool DeleteDirectory(string directory);
        bool UpdateArchiveStatus(long cartGuid, DateTime closeDateTime, ArchiveStatus status);
        bool ConvertFilesToArchiveFiles(string archiveDirectory, long cartguid, ArchiveResult archiveResult);
        bool MoveTempArchiveToCloseDateFolder(long cartGuid, DateTime closeDateTime);
        Task<bool> BackupCurrentData();
        Task<bool> DownloadActiveDataDataFromController();
        Task<bool> CopyLocalArchiveDataToTempFolder();
    }
}
