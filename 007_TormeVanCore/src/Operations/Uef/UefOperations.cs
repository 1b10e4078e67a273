/*
 * Applies queued unload operations (add, delete, edit and duplicate-id repair) to the load data
 * held by an IDataManager, reporting each outcome as a PendingOperationResult. Every method first
 * looks up the affected unload in dataManager.Loads, then asks the data manager to add, mark or
 * update it. The only state kept between calls is the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using Common.Tools;
using TormeVan.Core.Master;
using TormeVan.Farm.Common;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.UefOperations;
using Microsoft.Maui.Storage;

namespace TormeVan.Core.Operations.Uef
{
    public class UefOperations : IUefOperations
    {
        public ILog _logger;

        public UefOperations(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<UefOperations>();
        }

        public async Task<PendingOperationResult> Add(IUefOperation operation, IDataManager dataManager)
        {
            var result = PendingOperationResult.Undefined;
            // An entry whose Id already exists is reported as Duplicate and nothing is added.
            if (!dataManager.Loads.ContainsId(operation.NewEntry.Id))
            {
                await dataManager.AddUnloadsToUnloadList(new List<ILoad> { operation.NewEntry });
                result = PendingOperationResult.Success;
            }
            else
            {
                result = PendingOperationResult.Duplicate;
            }

            return result;
        }

        public async Task<PendingOperationResult> Delete(IUefOperation operation, IDataManager dataManager)
        {
            var idResult = PendingOperationResult.Undefined;

            // Matching uses Equals against the original entry, not the id; if Loads or
            // GetAllUnloads is null, previousEntry stays null and the result is Mismatch.
            var previousEntry = dataManager.Loads?.GetAllUnloads()?.FirstOrDefault(u => u.Equals(operation.OriginalEntry));

            if (previousEntry != null)
            {
                await dataManager.MarkUnloadAsDeleted(previousEntry);
                idResult = PendingOperationResult.Success;
            }
            else
            {
                idResult = PendingOperationResult.Mismatch;
            }

            return idResult;
        }

        public async Task<PendingOperationResult> Edit(IUefOperation operation, IDataManager dataManager)
        {
            var idResult = PendingOperationResult.Undefined;

            var previousEntry = dataManager.Loads?.GetAllUnloads()?.FirstOrDefault(u => u.Equals(operation.OriginalEntry));
            if (previousEntry != null)
            {
                // The new entry takes over the file index of the entry it replaces, so the update
                // stays with that index.
                operation.NewEntry.FileIndex = previousEntry.FileIndex;
                await dataManager.UpdateUnloadsInUnloadList(new List<ILoad> { operation.NewEntry });
                idResult = PendingOperationResult.Success;
            }
            else
            {
                idResult = PendingOperationResult.Mismatch;
            }

            return idResult;
        }

        public async Task<PendingOperationResult> AssignNewId(IUefOperation operation, IDataManager dataManager)
        {
            var pendingOperationResult = PendingOperationResult.Success;
            // Only ids shared by two or more unloads are kept. If Loads is null, duplicateIds is
            // null and the method returns Success with no changes.
            List<IGrouping<Guid, ILoad>> duplicateIds = dataManager.Loads?.GetAllUnloads()
                .GroupBy(load => load.Id)
                .Where(group => group.Count() > 1).ToList();

            if (duplicateIds == null)
            {
                return pendingOperationResult;
            }

            foreach (var duplicateId in duplicateIds)
            {
                var updatedUnloads = new List<ILoad>();

                // The first unload of each group keeps its id. With three unloads sharing one id,
                // the second and third each receive a fresh Guid.
                foreach (var duplicateUnload in duplicateId.Skip(1))
                {
                    // Unloads with a negative index, or an Index past the end of their file's
                    // list, are skipped and keep the duplicate id.
                    if (duplicateUnload.FileIndex >= 0 && duplicateUnload.Index >= 0 &&
                        dataManager.Loads[duplicateUnload.FileIndex].Count > duplicateUnload.Index)
                    {
                        var harvestIndex = duplicateUnload.FileIndex;
                        var unloadsToChange = dataManager.Loads[harvestIndex].ToList();
                        var newId = Guid.NewGuid();

                        _logger.Info($"Changing duplicate unload id {duplicateUnload.Id} to {newId}");

                        unloadsToChange[duplicateUnload.Index].Id = newId;
                        updatedUnloads.Add(unloadsToChange[duplicateUnload.Index]);

                        // The edited copy is stored back at the same file index.
                        dataManager.Loads[harvestIndex] = unloadsToChange;
                    }
                }

                // This runs once per duplicate group, even when every unload in it was skipped and
                // the list is empty.
                await dataManager.UpdateUnloadsInUnloadList(updatedUnloads);
            }

            return pendingOperationResult;
        }
    }
}
