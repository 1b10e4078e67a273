/*
 * Fixed file names for an archive's data part and its header part.
 */
namespace TormeVan.Core.Archives.Constants
{
    public static class ArchiveFiles
    {
        public const string DataFile = "season_data.bin";
        public const string HeaderFile = "season_header.bin";
    }
}
