/*
 * Keeps an in-memory queue of pending operations, saves it to a master data file after each
 * change, and hands out the next unexecuted operation in list order. Queuing adds only items that
 * are PendingOperation instances, saves, then raises OperationQueued. Execute permission is a
 * separate flag: granting it raises OperationQueued again when unexecuted work remains. The
 * constructor starts with an empty queue until InitializeFromFile replaces it from disk. The
 * cleanup methods remove executed or flagged items and then save again.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Common.Extensions;
using TormeVan.Common.Services;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TormeVan.Core.PendingOperationManagement
{
    public class PendingOperationManager : IPendingOperationManager, INotifyPropertyChanged, IPendingOperationQueuer
    {
        private ILog _logger;
        private readonly IUserDialogs _userDialogs;
        private IMasterDataFileIO _masterDataFileIO;
        private readonly IVelmezoSerializer _velmezoSerializer;

        private PendingOperations _pending;
        private bool _hasExecutePermission;

        public PendingOperationManager(ILogProvider logProvider, IUserDialogs userDialogs, IMasterDataFileIO masterDataFileIO, IVelmezoSerializer velmezoSerializer)
        {
            _logger = logProvider.GetLogger<PendingOperationManager>();
            _userDialogs = userDialogs;
            _masterDataFileIO = masterDataFileIO;
            _velmezoSerializer = velmezoSerializer;
            _pending = new PendingOperations();
        }


        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler<EventArgs> OperationQueued;
        public event EventHandler<EventArgs> ExecutePermissionRequested;
        public event EventHandler<bool> ExecutePermissionSet;
        public event EventHandler<bool> AllOperationsExecutedSuccessfully;
        #endregion


        #region Properties

        public PendingOperations Pending
        {
            get { return _pending; }
            set
            {
                // Skips assignment and notification when the new value equals the current one.
                if (_pending == value)
                    return;

                _pending = value;
                RaisePropertyChanged(nameof(Pending));
            }
        }

        public bool HasUnexecutedOperations
        {
            get
            {
                return Pending.PendingList.ToList().Any(c => !c.Executed);
            }
        }

        public bool HasReadOnlyCommands
        {
            get
            {
                // True when any FarmOperation is a Read (executed or not) or an unexecuted Write;
                // a list holding only executed Writes and non-farm items gives false.
                return Pending.PendingList
                              .OfType<FarmOperation>()
                              .Any<FarmOperation>(operation => operation.OperationType == FarmOperationType.Read ||
                                                               (operation.OperationType == FarmOperationType.Write && !operation.Executed));
            }
        }

        public bool PendingItemsExist => Pending.PendingList.ToList().Count != 0;

        public bool HasExecutePermission
        {
            get { return _hasExecutePermission; }
            private set
            {
                if (_hasExecutePermission != value)
                {
                    _hasExecutePermission = value;
                    RaisePropertyChanged(nameof(HasExecutePermission));
                }

                // Unlike PropertyChanged, ExecutePermissionSet fires on every assignment, even
                // when the value does not change.
                ExecutePermissionSet?.Invoke(this, _hasExecutePermission);
            }
        }

        #endregion


        public async Task QueueOperation(IPendingOperation _operation)
        {
            // Wraps the single item so it goes through the same filtering, saving and event path
            // as a batch.
            await QueueOperations(new List<IPendingOperation>() { _operation });
        }

        public async Task QueueOperations(List<IPendingOperation> _operations)
        {
            bool operationQueued = false;
            // Null items and items that are not PendingOperation are skipped silently; if none
            // qualifies, including for an empty list, nothing is saved, no event fires and only
            // the warning is logged.
            foreach (PendingOperation operation in _operations.Where(o => o is PendingOperation).Cast<PendingOperation>())
            {
                Pending.PendingList.Add(operation);
                operationQueued = true;
            }

            if (operationQueued)
            {
                // The save completes before OperationQueued is raised, so if saving throws, the
                // event is not raised although the items stay in memory.
                await SaveToFile();
                OperationQueued?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                _logger.Warn("There was a problem queing one or more operations!");
            }
        }

        /// <summary>
        /// Returns false with a null operation when nothing matches.
        /// </summary>
        public bool TryGetNextOperation(out IPendingOperation outOperation, bool readOnlyPendingActive = false)
        {
            if (!readOnlyPendingActive)
            {
                outOperation = Pending.PendingList.FirstOrDefault(c => !c.Executed);
            }
            else
            {
                // In read-only mode only unexecuted FarmOperations of type Read or Write qualify;
                // other operation types and non-farm items are passed over even if they come
                // first.
                outOperation = Pending.PendingList.FirstOrDefault(c => !c.Executed &&
                                                                     c is FarmOperation &&
                                                                    ((c as FarmOperation).OperationType == FarmOperationType.Read ||
                                                                     (c as FarmOperation).OperationType == FarmOperationType.Write));
            }

            return (outOperation != null);
        }

        public async Task InitializeFromFile()
        {
            bool _loadDefaultPending = false;
            // Starts from an empty queue, so a missing file, a null or zero-length stream, or a
            // failed load all leave the queue empty. Exceptions other than
            // VelmezoDeserializationException propagate.
            Pending = new PendingOperations();

            // A missing file leaves the empty queue set just above.
            if (await _masterDataFileIO.CheckDataFileExists(MasterDataFile.PendingOperations))
            {
                try
                {
                    var pendingOperations = await GetPendingOperationsFromFile();

                    // A null result, which comes from a null or empty stream, keeps the empty
                    // queue.
                    if (pendingOperations != null)
                    {
                        Pending = pendingOperations;
                        _loadDefaultPending = false;
                    }
                }
                catch (VelmezoDeserializationException)
                {
                    _logger.Warn($"{MasterDataFile.PendingOperations} file Deserialization Exception!");
                    // The alert is awaited, so initialization does not finish until the user
                    // dismisses it.
                    await _userDialogs.AlertAsync(
                        ResourceStrings.PendingLoadFailMessage,
                        ResourceStrings.PendingLoadFailTitle);
                    _loadDefaultPending = true;
                }
            }

            // Set only when deserialization failed, so a partly loaded state is never kept.
            if (_loadDefaultPending)
            {
                Pending = new PendingOperations();
            }
        }

        private async Task<PendingOperations> GetPendingOperationsFromFile()
        {
            PendingOperations deserializedObject = null;

            // The using block disposes the stream on both early returns and if Deserialize throws.
            using (var dataStream = await _masterDataFileIO.OpenDataFile(MasterDataFile.PendingOperations))
            {
                if (dataStream == null)
                {
                    _logger.Warn($"{MasterDataFile.PendingOperations} dataStream is null!!");
                    return null;
                }

                if (dataStream.Length == 0)
                {
                    _logger.Warn($"{MasterDataFile.PendingOperations} dataStream is empty!");
                    return null;
                }

                deserializedObject = _velmezoSerializer.Deserialize<PendingOperations>(dataStream);
            }
            return deserializedObject;
        }

        public async Task ClearSuccessfullyExecuted()
        {

            // Only items whose result is ExecutedSuccessfully are removed; failed or unexecuted
            // ones stay. Pending is notified by hand because the instance is unchanged, so its
            // setter would not fire.
            Pending.PendingList.RemoveAll(c => c.OperationResult == PendingOperationResult.ExecutedSuccessfully);
            RaisePropertyChanged(nameof(Pending));

            // Fires whenever the list is empty after removal, including when it was already empty;
            // it is raised before the save runs.
            if (Pending.PendingList.ToList().Count == 0)
            {
                AllOperationsExecutedSuccessfully?.Invoke(this, true);
            }

            await SaveToFile();
        }

        public async Task SaveToFile()
        {
            await _masterDataFileIO.SaveDataFile<PendingOperations>(MasterDataFile.PendingOperations, Pending);
            // PendingItemsExist is computed rather than stored, so it is re-announced after every
            // save.
            RaisePropertyChanged(nameof(PendingItemsExist));
        }

        public async Task ClearFlaggedForRemoval()
        {
            // Only PendingItemsExist is notified, through SaveToFile; no change notification is
            // raised for Pending here.
            Pending.PendingList.RemoveAll(i => i.FlagForRemoval);
            await SaveToFile();
        }

        public void GrantExecutePermission()
        {
            HasExecutePermission = true;

            // Gives listeners the same signal as a fresh queue so that work already waiting can be
            // picked up.
            if (HasUnexecutedOperations)
            {
                OperationQueued?.Invoke(this, EventArgs.Empty);
            }
        }

        public void DenyExecutePermission()
        {
            // Still raises ExecutePermissionSet(false) even when permission was already denied.
            HasExecutePermission = false;
        }

        public void RequestExecutePermission()
        {
            // Only raises the request; the permission flag changes through GrantExecutePermission
            // or DenyExecutePermission.
            ExecutePermissionRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
