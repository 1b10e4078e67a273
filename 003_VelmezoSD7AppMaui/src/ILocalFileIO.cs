/*
 * Wraps local storage: it sets up the folder structure, resolves directories by DirectoryType,
 * lists files and subfolders, opens streams for reading or writing, and copies, moves or deletes
 * files and directories.
 */
using System.Collections.Generic;
using System.IO;

namespace Velmezo.SD7.App.Maui
{
    public interface ILocalFileIO
    {
        string RestoreDataFolderName { get; }

        void InitializeFolderStucture();

        string GetStorageDirectory(DirectoryType dirType);

        List<FileInformation> GetFolderContents(string folderPath);

        List<DirectoryInformation> GetFolderDirectories(string folderPath);

        /// <summary>
        /// The open and create methods hand back a Stream, so the caller closes it once done.
        /// </summary>
        Stream OpenNewFileForCopying(string filepath);

        Stream OpenFileForReading(string filepath);

        Stream OpenFileForWritingNew(string filepath);

        Stream OpenFileForWritingExisting(string filepath);

        void DeleteFile(string filepath);

        bool FileExists(string filepath);

        bool DirectoryExists(string directoryPath);

        void CreateDirectory(string directoryPath);

        void WriteToFile(Stream source, string destinationPath);

        Stream CreateFile(string filePath);

        void MoveFile(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// recursive chooses whether contents below the directory are removed along with it.
        /// </summary>
        void DeleteDirectory(string directoryPath, bool recursive);

        void CopyFile(string sourceFilePath, string destinationFilePath);
        /// <summary>
        /// Takes no folder argument, so the implementation alone decides what gets compressed, and
        /// it returns the result as a string.
        /// </summary>
        string DownloadCompressedFolder();
    }
}
