/*
 * Runs archiving of active data asynchronously and raises Archived with a bool result.
 */
using System;
using System.Threading.Tasks;
using TormeVan.Core.Archives.DataModels;

namespace TormeVan.Core.Archives.Services
{
    public interface IArchiveService
    {
        event EventHandler<bool> Archived;
        Task ArchiveActiveData();
    }
}
