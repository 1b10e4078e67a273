/*
 * Local file storage for the app, rooted at a Velmezo_SD7 folder under the base path. Most file
 * and directory methods resolve relative paths against that root through GetAbsolutePath, while
 * OpenFile, CreateFile, MoveFile, DeleteDirectory, CopyFile and the folder listing methods use
 * their paths exactly as given. InitializeFolderStucture builds the folder tree up front, and
 * DownloadCompressedFolder zips the whole root into the cache directory for export.
 */
using RenviRio.FileOperations;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System.IO;
using System.IO.Compression;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// All relative paths resolve under the Velmezo_SD7 folder inside the base path given at
    /// construction.
    /// </summary>
    public class LocalFileIO : ILocalFileIO
    {
        private const string DirectoryName = "Velmezo_SD7";
        private const string ControllerFolderName = "Controller_Logs";
        private const string MasterDataFolderName = "Master_Data";
        private const string AppLogsFolderName = "App_Logs";
        private const string DebugLogs = "Debug_Logs";
        private const string Other = "other";

        /// <summary>
        /// Local Root Path
        /// </summary>
        private readonly string _localDirectoryPath;
        /// <summary>
        /// Only a folder name, not a path; this class does not combine it with the root.
        /// </summary>
        public string RestoreDataFolderName => "Restore_Data";


        /// <summary>
        /// The base path is not checked or created here; InitializeFolderStucture creates the
        /// folders.
        /// </summary>
        public LocalFileIO(string basePath)
        {
            _localDirectoryPath = System.IO.Path.Combine(basePath, DirectoryName);
        }

        public void InitializeFolderStucture()
        {
            // Walks every DirectoryType value. GetStorageDirectory maps AppLogs and Controller to
            // subfolders and any other value to the root, so the root is created along with those
            // two, and CreateDirectory also builds missing parent folders.
            foreach (DirectoryType dirType in Enum.GetValues(typeof(DirectoryType)))
            {
                var dirPath = GetStorageDirectory(dirType);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
        }

        /// <summary>
        /// Example: with base path /data, AppLogs gives /data/Velmezo_SD7/App_Logs and All gives
        /// /data/Velmezo_SD7; a value without a case also returns the root.
        /// </summary>
        public string GetStorageDirectory(DirectoryType dirType = DirectoryType.All)
        {
            
            var destPath = _localDirectoryPath;
            switch (dirType)
            {
                case DirectoryType.AppLogs:
                    destPath = System.IO.Path.Combine(_localDirectoryPath, AppLogsFolderName);
                    break;
                case DirectoryType.Controller:
                    destPath = System.IO.Path.Combine(_localDirectoryPath, ControllerFolderName);
                    break;
                case DirectoryType.All:
                    break;
            }

            return destPath;
        }

        /// <summary>
        /// Rooted paths are kept as they are, so callers can reach files outside the root.
        /// </summary>
        private string GetAbsolutePath(string filename)
        {
            string absPath;

            if (System.IO.Path.IsPathRooted(filename)) // filepath is already sufficient
            {
                absPath = filename;
            }
            else
            {
                absPath = System.IO.Path.Combine(_localDirectoryPath, filename);
            }

            return absPath;
        }

        /// <summary>
        /// Returns an empty list for a missing folder and leaves out subfolders. Name is the text
        /// after the last forward slash, and results are sorted newest creation time first.
        /// </summary>
        public List<FileInformation> GetFolderContents(string folderPath)
        {
            var retFiles = new List<FileInformation>();
            if (Directory.Exists(folderPath))
            {
                foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.TopDirectoryOnly).ToList())
                {
                    var info = new FileInfo(file);
                    retFiles.Add(new FileInformation()
                        {
                            Path = file, Name = file.Substring(file.LastIndexOf("/") + 1), DateTime = info.CreationTime,
                            Size = info.Length
                        }
                    );
                }

                retFiles = retFiles.OrderByDescending(f => f.DateTime).ToList();
            }

            return retFiles;
        }

        /// <summary>
        /// Lists only the immediate subfolders, each as a DirectoryInformation built from its full
        /// path; the list is empty when the folder is missing.
        /// </summary>
        public List<DirectoryInformation> GetFolderDirectories(string folderPath)
        {
            var retDirs = new List<DirectoryInformation>();
            if (Directory.Exists(folderPath))
            {
                var dirs = Directory.GetDirectories(folderPath, "*", SearchOption.TopDirectoryOnly).ToList();
                retDirs.AddRange(dirs.Select(d => new DirectoryInformation(d)).ToList());
            }

            return retDirs;
        }

        /// <summary>
        /// Does not overwrite: if the name is taken, a counter in parentheses goes before the
        /// extension and is raised until the name is free. Example: with log.txt and log(0).txt
        /// present, the path is cut to log and becomes log(0), then the number in the last
        /// parentheses is parsed and raised to give log(1), which ends as log(1).txt.
        /// </summary>
        public Stream OpenNewFileForCopying(string filepath)
        {
            var destFilePath = GetAbsolutePath(filepath);
            if (File.Exists(destFilePath))
            {
                // need to create file with different name
                var fileExtension = System.IO.Path.GetExtension(destFilePath);
                destFilePath = destFilePath.Substring(0, destFilePath.Length - fileExtension.Length);
                destFilePath += $"(0)";
                while (File.Exists(destFilePath + fileExtension))
                {
                    destFilePath = destFilePath.Substring(0, destFilePath.LastIndexOf("(") + 1) +
                                   ((Int32.Parse((destFilePath
                                       .Substring(destFilePath.LastIndexOf("(") + 1,
                                           destFilePath.LastIndexOf(")") - destFilePath.LastIndexOf("(") - 1))) + 1)
                                       .ToString() + ")");
                }

                destFilePath += fileExtension;
            }

            return File.Open(destFilePath, FileMode.CreateNew, FileAccess.Write);
        }

        public Stream OpenFileForReading(string filepath)
        {
            return File.OpenRead(GetAbsolutePath(filepath));
        }

        public Stream OpenFileForWritingNew(string filepath)
        {
            // CreateNew throws if the file already exists.
            return File.Open(GetAbsolutePath(filepath), FileMode.CreateNew);
        }

        public Stream OpenFileForWritingExisting(string filepath)
        {
            // FileMode.Open throws if the file is missing, and it writes from the start without
            // truncating.
            return File.Open(GetAbsolutePath(filepath), FileMode.Open);
        }

        
        /// <summary>
        /// The source length is used as the buffer size, and the copy starts at the source's
        /// current position. An empty source still creates an empty file, and File.Create replaces
        /// any existing file.
        /// </summary>
        public void WriteToFile(Stream source, string destinationPath)
        {
            var destFilePath = GetAbsolutePath(destinationPath);
            var bytesToWrite = (int)source.Length;
            if (bytesToWrite == 0)
            {
                File.Create(destFilePath).Dispose();
                return;
            }

            using var destinationStream = File.Create(destFilePath, bytesToWrite);
            source.CopyTo(destinationStream, bytesToWrite);
        }

        public void DeleteFile(string filepath)
        {
            var absolutePath = GetAbsolutePath(filepath);
            if (File.Exists(absolutePath))
            {
                File.Delete(absolutePath);
            }
        }

        public bool FileExists(string filepath)
        {
            return File.Exists(GetAbsolutePath(filepath));
        }

        /// <summary>
        /// Unlike the other open methods, this one uses the path as given.
        /// </summary>
        public Stream OpenFile(string filePath, FileMode mode, FileAccess access)
        {
            return File.Open(filePath, mode, access);
        }
        
        /// <summary>
        /// Example: 1536 bytes gives place floor(log base 1024 of 1536) = 1 and 1536/1024 = 1.5, so
        /// the result is "1.5KB"; negative counts keep their sign and 0 gives "0B".
        /// </summary>
        private static string BytesToString(long byteCount)
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }


        public bool DirectoryExists(string directoryPath)
        {
            return Directory.Exists(GetAbsolutePath(directoryPath));
        }

        public void CreateDirectory(string directoryPath)
        {
            Directory.CreateDirectory(GetAbsolutePath(directoryPath));
        }

        public Stream CreateFile(string filePath)
        {
            return File.Create(filePath);
        }

        public void MoveFile(string sourceFilePath, string destinationFilePath)
        {
            // Directory.Move also accepts a file path, so this moves files as well as folders; the
            // paths are not resolved against the root.
            Directory.Move(sourceFilePath, destinationFilePath);
        }

        public void DeleteDirectory(string directoryPath, bool recursive)
        {
            Directory.Delete(directoryPath, recursive);
        }

        public void CopyFile(string sourceFilePath, string destinationFilePath)
        {
            // File.Copy without overwrite throws if the destination exists.
            File.Copy(sourceFilePath, destinationFilePath);
        }

        /// <summary>
        /// Clears any earlier export folder first, ignoring failures, then zips the whole root into
        /// a name stamped with local time to the second. Zipping errors are only written to the
        /// console, and the export folder path, not the zip path, is returned either way.
        /// </summary>
        public string DownloadCompressedFolder()
        {
            
            var exportFolderPath = Path.Combine(FileSystem.CacheDirectory, "Export");
            try
            {
                if (Directory.Exists(exportFolderPath))
                {
                    Directory.Delete(exportFolderPath, true);
                }
            }
            catch (Exception)
            {

            }

            // Generate a timestamped zip file name
            string zipFileName = $"VelmezoSD7_{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.zip";

            try
            {
                // Ensure the export folder exists
                Directory.CreateDirectory(exportFolderPath);

                // Define the full path for the zip file
                string zipFilePath = Path.Combine(exportFolderPath, zipFileName);

                // Delete the existing zip file if it exists
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                // includeBaseDirectory true puts everything under a top-level Velmezo_SD7 entry in
                // the archive.
                ZipFile.CreateFromDirectory(_localDirectoryPath, zipFilePath, CompressionLevel.Optimal, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }


            // Return the path to the export folder holding the zip file
            return exportFolderPath;
        }

    }
}
