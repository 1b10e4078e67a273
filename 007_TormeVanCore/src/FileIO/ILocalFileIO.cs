using RenviRio.FileOperations;
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;

namespace TormeVan.Core.FileIO;

/// <summary>
/// Represents the interface for local file I/O operations.
/// </summary>
public interface ILocalFileIO
{
   /// <summary>
   /// Initializes the folder structure that is needed for the application on the Android file system
   /// </summary>
   void InitializeFolderStucture();

   /// <summary>
   /// Gets the storage directory based on the directory type.
   /// </summary>
   /// <param name="dirType">The type of directory.</param>
   /// <returns>The storage directory path.</returns>
   string GetStorageDirectory(DirectoryType dirType);

   /// <summary>
   /// Gets the list of file information for the specified folder path.
   /// </summary>
   /// <param name="folderPath">The path of the folder.</param>
   /// <returns>The list of file information.</returns>
   List<FileInformation> GetFolderContents(string folderPath);

   /// <summary>
   /// Used to get the list of file information of the directories within the specified folder path.
   /// </summary>
   /// <param name="folderPath">The full folder path to query the directories in the folder</param>
   /// <returns>The list of directory information.</returns>
   List<DirectoryInformation> GetFolderDirectories(string folderPath);

   /// <summary>
   /// Opens a new file for copying.
   /// </summary>
   /// <param name="filepath">The path of the file.</param>
   /// <returns>The stream for copying.</returns>
   Stream OpenNewFileForCopying(string filepath);

   /// <summary>
   /// Opens a file for reading.
   /// </summary>
   /// <param name="filepath">The path of the file.</param>
   /// <returns>The stream for reading.</returns>
   Stream OpenFileForReading(string filepath);

   /// <summary>
   /// Creates a new file for writing (the file must not exist).
   /// </summary>
   Stream OpenNewFileForWriting(string filepath);

   /// <summary>
   /// Opens a file for writing from its start, creating it when missing.
   /// </summary>
   Stream OpenFileForWriting(string filepath);

   /// <summary>
   /// Deletes a file at the specified file path.
   /// </summary>
   /// <param name="filepath">The path of the file to delete.</param>
   void DeleteFile(string filepath);

   /// <summary>
   /// Checks if a file exists at the for the specified filepath
   /// </summary>
   /// <param name="filepath">The path of the file</param>
   bool FileExists(string filepath);

   /// <summary>
   /// Checks if a directory exists at the specified directory path.
   /// </summary>
   /// <param name="directoryPath">The path of the directory.</param>
   bool DirectoryExists(string directoryPath);
   
   /// <summary>
   /// Creates a directory at the specified directory path if it does not exist.
   /// </summary>
   /// <param name="directoryPath">The path of the directory to create.</param>
   void CreateDirectory(string directoryPath);
   
   /// <summary>
   /// Writes the contents of a stream to a file at the specified destination path.
   /// </summary>
   /// <param name="source">The source stream to read from.</param>
   /// <param name="destinationPath">The destination file path to write to.</param>
   void WriteToFile(Stream source, string destinationPath);
   
   /// <summary>
   /// Creates a file at the specified file path and returns a stream to write to it.
   /// </summary>
   /// <param name="filePath">The path of the file to create.</param>
   Stream CreateFile(string filePath);

   /// <summary>
   /// Moves a file from the source path to the destination path.
   /// </summary>
   /// <param name="sourceFilePath">The path of the source file to move.</param>
   /// <param name="destinationFilePath"> The destination file path to move the file to. </param>
   void MoveFile(string sourceFilePath, string destinationFilePath);

   /// <summary>
   /// Deletes a directory at the specified directory path. If recursive is true, deletes all files and subdirectories.
   /// </summary>
   /// <param name="directoryPath">The path of the directory to delete.</param>
   /// <param name="recursive">Whether to delete recursively or not</param>
   void DeleteDirectory(string directoryPath, bool recursive);
   
   /// <summary>
   /// Copies a file from the source path to the destination path.
   /// </summary>
   /// <param name="sourceFilePath">The path of the source file to copy.</param>
   /// <param name="destinationFilePath">The destination file path to copy the file to.</param>
   void CopyFile(string sourceFilePath, string destinationFilePath);

   /// <summary>
   /// Download a the contents of a folder within the app's file system in a compressed (.zip) archive
   /// </summary>
   /// <returns>the filepath to the created archive.</returns>
   string DownloadCompressedFolder();

   /// <summary>
   /// Gets the name of the folder for the restore folder
   /// </summary>
   string RestoreDataFolderName { get; }
}
