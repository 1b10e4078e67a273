/*
 * Clears the active data-collection state after an archive, both in local files and on the
 * controller, and opens a new active data container. ArchiveService calls ClearLocalActiveData
 * first, then IncrementActiveDataContainerOnController, and ClearControllerActiveData last. The
 * try blocks catch a listed set of IO, access, argument and related exception types, log them and
 * return false. Other types, and anything thrown outside those blocks, such as from the UEF
 * removal call or the container increment, reach the caller.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects.Raw;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TormeVan.Common.SavedProperties;

namespace TormeVan.Core.Archives.Services
{
    public class ClearActiveDataService : IClearActiveDataService
    {
        #region Constructors

        public ClearActiveDataService(ILogProvider logProvider,
             IMasterDataManager masterDataManager, IMasterDataFileIO masterDataFileIO,
             IActiveFarmObjects activeFarmObjects, ISetControllerFarmInfo setControllerFarmInfo, IVelmezoSavedProperties velmezoSavedProperties)
        {
            _masterDataManager = masterDataManager;
            _masterDataFileIO = masterDataFileIO;
            _activeFarmObjects = activeFarmObjects;
            _setControllerFarmInfo = setControllerFarmInfo;
            _velmezoSavedProperties = velmezoSavedProperties;

            _logger = logProvider.GetLogger<ClearActiveDataService>();
        }

        #endregion

        #region Fields

        private ILog _logger;
        private IMasterDataFileIO _masterDataFileIO;
        private IActiveFarmObjects _activeFarmObjects;
        private ISetControllerFarmInfo _setControllerFarmInfo;
        private IMasterDataManager _masterDataManager;
        private readonly IVelmezoSavedProperties _velmezoSavedProperties;

        #endregion

        #region Properties
        private uint SavedCartGuid => (uint)_velmezoSavedProperties.SelectedCartGuid;

        #endregion

        #region Methods

        /// <summary>
        ///     Clears local data saved on this device for active data collection
        /// </summary>
        public async Task<bool> ClearLocalActiveData()
        {
            // All over the per-file results is true only when every removal succeeded; an empty
            // result set also yields true.
            var clearDataSuccess =
                (await _masterDataFileIO.RemoveUefFilesFromController()).All(x =>
                    x.ResultCode == ControllerFileOperationResult.Success);

            // The non-short-circuit & means every later step still runs after an earlier one
            // failed, and the result is true only if all four succeeded. For example, a failed UEF
            // delete still lets local data be cleared and controller files overwritten, but the
            // method returns false.
            clearDataSuccess = clearDataSuccess & await DeleteLocalUefFiles();

            clearDataSuccess = clearDataSuccess & await ClearLocalData();

            clearDataSuccess = clearDataSuccess & await OverwriteControllerFiles();

            return clearDataSuccess;
        }

        /// <summary>
        ///     Clears data saved on the controller for active data collection
        /// </summary>
        public bool ClearControllerActiveData()
        {
            var clearControllerActiveDataSuccess = false;
            try
            {
                // All six lookups run before any Set call. A missing record (First throws
                // InvalidOperationException) or a null active object therefore stops the method
                // before it sends anything to the controller; both are caught and turned into
                // false.
                var currentBin =
                    _masterDataManager.FarmInfo.Bins.First(x => x.Id == _activeFarmObjects.ActiveBin.Id);
                var currentCrop =
                    _masterDataManager.FarmInfo.Crops.First(x => x.Id == _activeFarmObjects.ActiveCrop.Id);
                var currentField =
                    _masterDataManager.FarmInfo.Fields.First(x => x.Id == _activeFarmObjects.ActiveField.Id);
                var currentChild =
                    _masterDataManager.FarmInfo.Trucks.First(x => x.Id == _activeFarmObjects.ActiveTruck.Id);
                // With no parent truck, the active truck stands in as its own parent, both here
                // and in the parent-truck Set call below.
                var currentParent =
                    _masterDataManager.FarmInfo.Trucks.First(x => x.Id == (_activeFarmObjects.ActiveTruck.ParentTruck ?? _activeFarmObjects.ActiveTruck).Id);
                // The offset record is matched by the active crop's id, not by the active offset's
                // id, and is paired with ActiveOffset below.
                var currentOffset =
                    _masterDataManager.FarmInfo.Offsets.First(x =>
                        x.CropId == _activeFarmObjects.ActiveCrop.Id);

                // Each call pairs an active object with its matching master record, in the order
                // crop, field, truck, parent truck, bin, offset.
                _setControllerFarmInfo.SetControllerCropInfo(new SetActiveCropInfo(_activeFarmObjects.ActiveCrop, currentCrop));
                _setControllerFarmInfo.SetControllerFieldInfo(new SetActiveFieldInfo(_activeFarmObjects.ActiveField, currentField));
                _setControllerFarmInfo.SetControllerTruckInfo(new SetActiveTruckInfo(_activeFarmObjects.ActiveTruck, currentChild));
                _setControllerFarmInfo.SetControllerParentTruckInfo(new SetActiveParentTruckInfo(_activeFarmObjects.ActiveTruck.ParentTruck ?? _activeFarmObjects.ActiveTruck, currentParent));
                _setControllerFarmInfo.SetControllerBinInfo(new SetActiveBinInfo(_activeFarmObjects.ActiveBin, currentBin));
                _setControllerFarmInfo.SetControllerOffsetInfo(new SetActiveOffsetInfo(_activeFarmObjects.ActiveOffset, currentOffset));

                clearControllerActiveDataSuccess = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException ||
                                      e is ArgumentException || e is ArgumentNullException ||
                                      e is NotSupportedException || e is InvalidOperationException ||
                                      e is NullReferenceException)
            {
                _logger.Error("Failed to reset active data: " + e.Message);
            }

            return clearControllerActiveDataSuccess;
        }

        /// <summary>
        /// Builds the next container from a shallow copy of the current one, with a fresh Guid id,
        /// a name built from that id, and an open time in local time (DateTime.Now, not UTC). The
        /// controller gets the old and new pair first, then the local active objects switch to the
        /// new container. It returns true whenever it finishes; exceptions are not caught here.
        /// </summary>
        public async Task<bool> IncrementActiveDataContainerOnController()
        {
            var clearedActiveDataContainer = (RawActiveDataContainerInfo) _activeFarmObjects.ActiveDataContainer.ShallowCopy();

            var id = Guid.NewGuid();
            var newActiveDataContainer =  new ControllerActiveDataContainer(clearedActiveDataContainer)
                    {
                        Id = id,
                        Name = "ActiveDataContainer " + id,
                        OpenDateTime = DateTime.Now
                    };                
            _setControllerFarmInfo.SetControllerActiveDataContainerInfo(
                new SetRawActiveDataContainerInfo(_activeFarmObjects.ActiveDataContainer, newActiveDataContainer));

            await _activeFarmObjects.UpdateActiveDataContainer(newActiveDataContainer);
            
            return true;
        }

        /// <summary>
        ///     Calls to overwrite files on the controller while clearing local data saved on phone for active data collection
        /// </summary>
        private async Task<bool> OverwriteControllerFiles()
        {
            // Each stage runs only if the held result is Success. One variable carries the latest
            // failure forward, so a single failure skips every later stage and decides the return
            // value.
            var clearControllerDataSuccess = false;
            try
            {
                var fileOperationResultData = await _masterDataFileIO.PushFarmInfoToController();
                if (fileOperationResultData.ResultCode == ControllerFileOperationResult.Success)
                {
                    fileOperationResultData = await _masterDataFileIO.PushTransfersToController();
                }

                if (fileOperationResultData.ResultCode == ControllerFileOperationResult.Success)
                {
                    // Any non-success result from removing unload files replaces the held result,
                    // the last one winning. Example: results [Success, Failed] leave Failed held,
                    // so the unloads push is skipped and the method returns false. All successes,
                    // or no results, keep the earlier Success.
                    foreach (var y in (await _masterDataFileIO.RemoveUnloadsFilesFromController()).Where(
                        fileOperationResultData =>
                            fileOperationResultData.ResultCode != ControllerFileOperationResult.Success))
                    {
                        fileOperationResultData = y;
                    }
                }

                if (fileOperationResultData.ResultCode == ControllerFileOperationResult.Success)
                {
                    // Sends a one-element list holding 0; failures are folded in the same way as
                    // the removals above.
                    var pushUnloadsToControllerResults =
                        await _masterDataFileIO.PushUnloadsToController(
                            new System.Collections.Generic.List<int> { 0 });
                    foreach (var y in pushUnloadsToControllerResults.Where(
                        fileOperationResultData =>
                            fileOperationResultData.ResultCode != ControllerFileOperationResult.Success))
                    {
                        fileOperationResultData = y;
                    }
                }

                clearControllerDataSuccess = fileOperationResultData.ResultCode == ControllerFileOperationResult.Success;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException ||
                                      e is ArgumentException ||
                                      e is ArgumentNullException || e is NotSupportedException)
            {
                _logger.Error(
                    "Failed to push unloads, transfers and/or farminfo to controller: " + e.Message);
                return clearControllerDataSuccess;
            }

            return clearControllerDataSuccess;
        }

        /// <summary>
        ///     Clears local data saved on this device for active data collection
        /// </summary>
        private async Task<bool> ClearLocalData()
        {
            var initializationSuccess = false;
            try
            {
                // Files are removed first and unloads and transfers are then reinitialized from
                // file, so the reload reads what the removal left. Accumulated weights and active
                // controller info are recomputed only after that reload.
                await _masterDataFileIO.RemoveLocalUnloads();
                await _masterDataFileIO.RemoveLocalTransfers();

                await _masterDataManager.InitializeUnloadsFromFile();
                await _masterDataManager.InitializeTransfersFromFile();

                await _masterDataManager.UpdateAccumulatedWeights();
                _masterDataManager.UpdateActiveControllerInfo();

                initializationSuccess = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException ||
                                      e is ArgumentException ||
                                      e is ArgumentNullException || e is NotSupportedException)
            {
                _logger.Error(
                    "Failed to initialize unloads and transfers and update accumulated weights: " +
                    e.Message);
            }

            return initializationSuccess;
        }

        private async Task<bool> DeleteLocalUefFiles()
        {
            // Stays false only if the removal threw one of the caught types; even then
            // ClearLocalActiveData still runs its later steps.
            var deleteSuccess = false;
            try
            {
                await _masterDataFileIO.RemoveLocalUefFiles();
                deleteSuccess = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException ||
                                      e is ArgumentException ||
                                      e is ArgumentNullException || e is NotSupportedException)
            {
                _logger.Error(
                    "Failed to delete uef files: " + e.Message);
            }

            return deleteSuccess;
        }

        #endregion
    }
}
