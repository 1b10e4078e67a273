/*
 * Asynchronously returns the archive for a given date and time, creating it if it does not exist.
 */
using TormeVan.Core.Archives.DataModels;
using System;
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public interface ICreateArchiveService
    {
        Task<Archive> CreateIfNotExist(DateTime archiveToCreateDateTime);
    }
}
