/*
 * Declares an asynchronous conversion returning a bool, plus file backup and restore.
 */
namespace TormeVan.Core.Services
{
    public interface IGuidConverterService
    {
        Task<bool> ConvertAsync();

        Task BackupFiles();

        Task RestoreBackup();
    }
}
