/*
 * Folder names used for stored archives and for a temporary working area.
 */
namespace TormeVan.Core.Archives.Constants
{
    public static class ArchiveFolders
    {
        public const string ArchiveFolderName = "Seasons";
        public const string ArchiveTempFolderName = "Temp";
    }
}
