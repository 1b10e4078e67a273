/*
 * Keeps one ordered list of machine, controller and data-sync faults current and exposes the
 * active ones for display. The constructor gives each tappable fault its action, subscribes to
 * change notifications from the device connection, sensors, weight, status, unload,
 * pending-operation, syncer and sending services, and then evaluates once. Every relevant
 * notification funnels into EvaluateFaults, which recomputes the faults' Active flags from current
 * service state, rebuilds ActiveFaults in list order and sets NoFaultsData. The fault objects are
 * static, so their Active, Raised, text and Action state is shared by every provider instance.
 * FaultButtonClickedCommand shows a fault's dialog, runs its action on confirmation and evaluates
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Communication;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.MemoryControl;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.UnloadWeightChange;
using RenviRio.Communication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Common.Logging;
using TormeVan.Common;
using Common.Tools;

namespace TormeVan.Core.DataModels.Faults
{
    /// <summary>
    /// Implements INotifyPropertyChanged only to announce ActiveFaults; each fault object carries
    /// its own Active, Raised, Header and Detail values.
    /// </summary>
    public class FaultCollectionProvider : IFaultCollectionProvider, INotifyPropertyChanged
    {
        private IMemoryControlParameter _memoryControlParameter;
        private ILog _logger;
        private IMerlinWeightParameter _merlinWeightParameter;
        private readonly IMasterDataSyncer _masterDataSyncer;
        private IMachineStatusParameter _machineStatusParameter;
        private IMachineSensorReadingParameter _machineSensorReadingParameter;
        private IDeviceConnection _deviceConnection;
        private IUnloadWeightChangeParameter _unloadWeightChangeParameter;
        private readonly IPendingOperationManager _pendingOperationManager;
        private readonly IUserDialogs _userDialogs;
        private Command<IFault> _faultButtonClickedCommand;
        private IMasterDataSyncer _syncer;
        private ISendingEngine _sendingEngine;
        private IPageNavigationService _pageNavigationService;
        private readonly IVelmezoSavedProperties _velmezoSavedProperties;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name when called from inside a property; ActiveFaults passes
        /// its name explicitly. With no subscribers the null-conditional call does nothing.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// True when the connected device reports either of the two listed part numbers. Each
        /// access reads DeviceInformation again, and EvaluateFaults reads it only while connected,
        /// ORing it into the different-product fault so that fault shows even when the syncer state
        /// does not say so.
        /// </summary>
        private bool SoftwarePartNumberMatchesDifferentVelmezoSoftware
        {
            get
            {
                return new uint[] { EConstants.PART_NUMBER_SD7_FALCON, EConstants.PART_NUMBER_SD7_FALCON_PLUS }.Contains(_deviceConnection.DeviceInformation.PartNumber);
            }
        }

        /// <summary>
        /// Shown when nothing else is: EvaluateFaults sets its Active to the inverse of whether
        /// ActiveFaults has any entry. It is not in _faults, so the disconnect reset never clears
        /// it.
        /// </summary>
        public NoFaults NoFaultsData { get; } = new NoFaults();
        /// <summary>
        /// Static instances are created once per process and shared by all provider instances, so
        /// values set through one provider are seen by any other.
        /// </summary>
        private static FaultDisconnected _faultDisconnected = new FaultDisconnected();
        private static FaultAugerUnfolded _faultAugerUnfolded = new FaultAugerUnfolded();
        private static FaultLoadCellMalfunction _faultLoadCellMalfunction = new FaultLoadCellMalfunction();
        private static FaultLoadCellShowPersistent _faultLoadCellShowPersistent = new FaultLoadCellShowPersistent();

        /// <summary>
        /// Five instances of one type, one per load cell; each is paired with its own Loadcell
        /// error code on the weight parameter and its own Populate method.
        /// </summary>
        private static FaultLoadCellError _faultloadCell1Error = new FaultLoadCellError();

        private static FaultLoadCellError _faultloadCell2Error = new FaultLoadCellError();

        private static FaultLoadCellError _faultloadCell3Error = new FaultLoadCellError();

        private static FaultLoadCellError _faultloadCell4Error = new FaultLoadCellError();

        private static FaultLoadCellError _faultloadCell5Error = new FaultLoadCellError();

        private static FaultICloudConnection _faultICloudConnection = new FaultICloudConnection();

        private static FaultFileSystemTestFailure _faultFileSystemTestFailure = new FaultFileSystemTestFailure();
        private static FaultControllerUninitialized _faultControllerUninitialized = new FaultControllerUninitialized();
        private static FaultOverloadedFront _faultOverloadedFront = new FaultOverloadedFront();
        private static FaultOverloadedBack _faultOverloadedBack = new FaultOverloadedBack();
        private static FaultFileOperationFailed _faultFileOperationFailed = new FaultFileOperationFailed();

        private static FaultMasterConnectionRequiredFailed _faultMasterConnectionRequired = new FaultMasterConnectionRequiredFailed();

        /// <summary>
        /// The two data-migration faults are set directly by the syncer event handlers in the
        /// constructor, not derived from service state in EvaluateFaults.
        /// </summary>
        private static DataMigrationInProgress _dataMigrationInProgress = new DataMigrationInProgress();

        private static FaultFoldSensorError _faultFoldSensorError = new FaultFoldSensorError();
        private static FaultSpoutZSensorError _faultSpoutZSensorError = new FaultSpoutZSensorError();
        private static FaultGateSensorError _faultGateSensorError = new FaultGateSensorError();
        private static FaultPivotSensorError _faultPivotSensorError = new FaultPivotSensorError();
        private static FaultAutoControlsDisabled _faultAutoControlsDisabled = new FaultAutoControlsDisabled();
        private static FaultSensorHarness _faultSensorHarness = new FaultSensorHarness();
        private static FaultFoldLimpMode _faultFoldLimpMode = new FaultFoldLimpMode();
        private static FaultAutoGate _faultAutoGate = new FaultAutoGate();
        private static FaultAutoPivotFold _faultAutoPivotFold = new FaultAutoPivotFold();
        private static FaultAutoFoldFail _faultAutoFoldFail = new FaultAutoFoldFail();
        private static FaultDataMigrationFailed _faultDataMigrationFailed = new FaultDataMigrationFailed();
        private static FaultHasPendingOperations _faultHasPendingOperations = new FaultHasPendingOperations();

        private static FaultControllerProgrammedWithDifferentVelmezoProduct _faultControllerProgrammedWithDifferentVelmezoProduct = new FaultControllerProgrammedWithDifferentVelmezoProduct();
        private static FaultFileSyncing _faultFileSyncing = new FaultFileSyncing();
        private static FaultMismatchSoftwareVersion _faultMismatchSoftwareVersion = new FaultMismatchSoftwareVersion();
        /// <summary>
        /// Order here is the display order: EvaluateFaults filters this list with Where, which
        /// keeps sequence. A fault object left out of this list can still have Active set but never
        /// reaches ActiveFaults.
        /// </summary>
        private List<IFault> _faults = new List<IFault>
        {
            _faultFileSyncing,
            _faultICloudConnection,
            _faultDisconnected,
            _faultHasPendingOperations,
            _faultFileSystemTestFailure,
            _faultMismatchSoftwareVersion,
            _faultControllerUninitialized,
            _faultAugerUnfolded,
            _faultLoadCellMalfunction,
            _faultLoadCellShowPersistent,
            _faultloadCell1Error,
            _faultloadCell2Error,
            _faultloadCell3Error,
            _faultloadCell4Error,
            _faultloadCell5Error,
            _faultOverloadedFront,
            _faultOverloadedBack,
            _faultFileOperationFailed,
            _faultMasterConnectionRequired,
            _dataMigrationInProgress,
            _faultFoldSensorError,
            _faultSpoutZSensorError,
            _faultGateSensorError,
            _faultPivotSensorError,
            _faultAutoControlsDisabled,
            _faultSensorHarness,
            _faultFoldLimpMode,
            _faultAutoGate,
            _faultAutoPivotFold,
            _faultAutoFoldFail,
            _faultDataMigrationFailed,
            _faultControllerProgrammedWithDifferentVelmezoProduct
        };

        // bindableproperty, needed for xaml bindings
        private List<IFault> _activefaults = new List<IFault>();


        /// <summary>
        /// Stores the services, assigns fault actions, subscribes to every source that can change a
        /// fault, and ends with one EvaluateFaults so ActiveFaults and NoFaultsData are correct
        /// before the first notification. The status-updated event is taken from syncer, the other
        /// sync events from masterDataSyncer.
        /// </summary>
        public FaultCollectionProvider(
            ILogProvider logProvider,
            IDeviceConnection deviceConnection,
            IMachineSensorReadingParameter machineSensorReadingParameter,
            IMachineStatusParameter machineStatusParameter,
            IMerlinWeightParameter merlinWeightParameter,
            IMasterDataSyncer masterDataSyncer,
            IUnloadWeightChangeParameter unloadWeightChangeParameter,
            IPendingOperationManager pendingOperationManager,
            IUserDialogs userDialogs,
            IMasterDataSyncer syncer,
            ISendingEngine sendingEngine,
            IMemoryControlParameter memoryControlParameter,
            IVelmezoSavedProperties velmezoSavedProperties,
            IPageNavigationService pageNavigationService)
        {
            _logger = logProvider.GetLogger<FaultCollectionProvider>();
            _deviceConnection = deviceConnection;
            _machineSensorReadingParameter = machineSensorReadingParameter;
            _merlinWeightParameter = merlinWeightParameter;
            _masterDataSyncer = masterDataSyncer;
            _machineStatusParameter = machineStatusParameter;
            _unloadWeightChangeParameter = unloadWeightChangeParameter;
            _pendingOperationManager = pendingOperationManager;
            _userDialogs = userDialogs;
            _syncer = syncer;
            _sendingEngine = sendingEngine;
            _pageNavigationService = pageNavigationService;
            _memoryControlParameter = memoryControlParameter;
            _velmezoSavedProperties = velmezoSavedProperties;

            // A fault with a null Action only gets an alert in FaultButtonClickedCommand, so the
            // actions are assigned before any subscription or evaluation can expose the faults.
            SetFaultActions();

            _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;
            _syncer.MasterDataStatusUpdated += _master_data_current_state;
            // Each sensor object is subscribed as fetched here; a later replacement of Fold,
            // SpoutZ, Gate or Pivot on the reading parameter would leave these handlers on the old
            // instances.
            _machineSensorReadingParameter.Fold.PropertyChanged += _machineSensorReadingParameter_Fold_PropertyChanged;
            _machineSensorReadingParameter.SpoutZ.PropertyChanged += _machineSensorReadingParameter_SpoutZ_PropertyChanged;
            _machineSensorReadingParameter.Gate.PropertyChanged += _machineSensorReadingParameter_Gate_PropertyChanged;
            _machineSensorReadingParameter.Pivot.PropertyChanged += _machineSensorReadingParameter_Pivot_PropertyChanged;
            _merlinWeightParameter.PropertyChanged += _merlinWeightParameter_PropertyChanged;
            _machineStatusParameter.PropertyChanged += _machineStatusParameter_PropertyChanged;
            _unloadWeightChangeParameter.SpeedGateCloseEnabledUpdated += _unloadWeightChangeParameter_SpeedGateCloseEnabledUpdated;
            _unloadWeightChangeParameter.TargetGateCloseEnabledUpdated += _unloadWeightChangeParameter_TargetGateCloseEnabledUpdated;

            // These two events carry no fault state; EvaluateFaults reads the syncer's
            // CurrentState to set the file-operation and master-connection faults.
            _masterDataSyncer.FileOperationFailed += (s, e) =>
            {
                EvaluateFaults();
            };
            _masterDataSyncer.MasterConnectionRequired+= (s, e) =>
            {
                EvaluateFaults();
            };

            // e is true while a migration runs. When it ends, a previous failure is cleared too,
            // so a successful rerun removes the failed fault; while running, the in-progress flag
            // hides the file-syncing fault.
            _masterDataSyncer.DataMigrationInProgress += (s, e) =>
            {
                _dataMigrationInProgress.Active = e;
                if (!e)
                {
                    _faultDataMigrationFailed.Active = false;
                }
                EvaluateFaults();
            };

            // Failure ends the in-progress state, which lets the file-syncing fault show again if
            // low-bandwidth mode is on.
            _masterDataSyncer.DataMigrationFailed += (s, e) =>
            {
                _faultDataMigrationFailed.Active = true;
                _dataMigrationInProgress.Active = false;
                EvaluateFaults();
            };

            // Any property change on the manager re-evaluates, since HasUnexecutedOperations is
            // read in both branches of EvaluateFaults.
            _pendingOperationManager.PropertyChanged += (s, e) =>
            {
                EvaluateFaults();
            };

            // LowBandwidthMode feeds the file-syncing fault.
            _sendingEngine.LowBandwidthModeUpdated += (s, e) =>
            {
                EvaluateFaults();
            };

            EvaluateFaults();
        }

        /// <summary>
        /// Gives tappable faults the callback run after the user confirms their dialog: most
        /// navigate to the page where the condition is handled, and the file-operation fault resets
        /// the controller with ResetFlags.Reset. All five load-cell faults lead to the same page.
        /// </summary>
        private void SetFaultActions()
        {
            _faultICloudConnection.Action = () =>
            {
                _pageNavigationService.NavigateToCloudSyncPage();
            };
            _faultFileOperationFailed.Action = () =>
            {
                _memoryControlParameter.ResetController(ResetFlags.Reset);
            };
            _faultControllerUninitialized.Action = () =>
            {
                _pageNavigationService.NavigateToRestorePage();
            };
            _faultAutoControlsDisabled.Action = () =>
            {
                _pageNavigationService.NavigateToAngleSensorCalibrationPage();
            };
            _faultAutoFoldFail.Action = () =>
            {
                _pageNavigationService.NavigateToAngleSensorCalibrationPage();
            };
            _faultFileSystemTestFailure.Action = () =>
            {
                _pageNavigationService.NavigateToRestorePage();
            };
            _faultLoadCellMalfunction.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultLoadCellShowPersistent.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultloadCell1Error.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultloadCell2Error.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultloadCell3Error.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultloadCell4Error.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultloadCell5Error.Action = () =>
            {
                _pageNavigationService.NavigateToLoadCellsPage();
            };
            _faultHasPendingOperations.Action = () =>
            {
                _pageNavigationService.NavigateToPendingOperationsPage();
            };
            _faultControllerProgrammedWithDifferentVelmezoProduct.Action = () =>
            {
                _pageNavigationService.NavigateToSoftwareUpdatePage();
            };
            _faultMismatchSoftwareVersion.Action = () =>
            {
                _pageNavigationService.NavigateToSoftwareUpdatePage();
            };
        }

        /// <summary>
        /// Only these four status properties trigger EvaluateFaults. HarnessLayout is also read
        /// there but is not in this list, so a layout change takes effect at the next other
        /// notification.
        /// </summary>
        private void _machineStatusParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case (nameof(_machineStatusParameter.NandTestResult)):
                case (nameof(_machineStatusParameter.MasterDataInitializeState)):
                case (nameof(_machineStatusParameter.AutoControlsDisabled)):
                case (nameof(_machineStatusParameter.AutoFoldFail)):
                    EvaluateFaults();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Filters weight notifications to the overload state, the two Merlin online flags and the
        /// five load-cell error codes; every other weight property is ignored.
        /// </summary>
        private void _merlinWeightParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case (nameof(_merlinWeightParameter.OverloadedState)):
                case (nameof(_merlinWeightParameter.Merlin1Online)):
                case (nameof(_merlinWeightParameter.Merlin2Online)):
                case (nameof(_merlinWeightParameter.Loadcell1Error)):
                case (nameof(_merlinWeightParameter.Loadcell2Error)):
                case (nameof(_merlinWeightParameter.Loadcell3Error)):
                case (nameof(_merlinWeightParameter.Loadcell4Error)):
                case (nameof(_merlinWeightParameter.Loadcell5Error)):
                    EvaluateFaults();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Position is included because the auger-unfolded fault is derived from it, so every fold
        /// position change re-evaluates all faults.
        /// </summary>
        private void _machineSensorReadingParameter_Fold_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case (nameof(_machineSensorReadingParameter.Fold.Position)):
                case (nameof(_machineSensorReadingParameter.Fold.ErrorStatus)):
                    EvaluateFaults();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only ErrorStatus matters for spout Z; it feeds the single sensor fault, the harness
        /// fault and limp mode.
        /// </summary>
        private void _machineSensorReadingParameter_SpoutZ_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case (nameof(_machineSensorReadingParameter.SpoutZ.ErrorStatus)):
                    EvaluateFaults();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gate ErrorStatus feeds the gate sensor, harness and auto-gate faults.
        /// </summary>
        private void _machineSensorReadingParameter_Gate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case (nameof(_machineSensorReadingParameter.Gate.ErrorStatus)):
                    EvaluateFaults();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// AutoUp is included because the auto pivot-fold fault needs it together with the pivot
        /// error.
        /// </summary>
        private void _machineSensorReadingParameter_Pivot_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case (nameof(_machineSensorReadingParameter.Pivot.ErrorStatus)):
                case (nameof(_machineSensorReadingParameter.Pivot.AutoUp)):
                    EvaluateFaults();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The connected argument is not used; EvaluateFaults reads ConnectionStatus itself.
        /// </summary>
        private void _deviceConnection_ConnectionStatusChanged(object sender, bool connected)
        {
            EvaluateFaults();
        }

        /// <summary>
        /// Mirrors the state carried by the event into the different-product fault before
        /// evaluating. While connected, EvaluateFaults derives the same flag again from the
        /// syncer's CurrentState or the part number; while disconnected it is cleared with the
        /// rest.
        /// </summary>
        private void _master_data_current_state(object sender, MasterDataEventArgs masterData)
        {
            if (MasterDataState.ControllerProgrammedWithDifferentVelmezoProduct == masterData.CurrentState)
            {
                _faultControllerProgrammedWithDifferentVelmezoProduct.Active = true;
            }
            else
            {
                _faultControllerProgrammedWithDifferentVelmezoProduct.Active = false;
            }
            EvaluateFaults();
        }

        /// <summary>
        /// Both unload events re-evaluate because the auto-gate fault reads TargetGateCloseEnabled
        /// and SpeedDeterminedCloseEnabled.
        /// </summary>
        private void _unloadWeightChangeParameter_SpeedGateCloseEnabledUpdated(object sender, bool connected)
        {
            EvaluateFaults();
        }

        private void _unloadWeightChangeParameter_TargetGateCloseEnabledUpdated(object sender, bool connected)
        {
            EvaluateFaults();
        }

        /// <summary>
        /// True when either Merlin unit reports offline; the same test is written inline for the
        /// load-cell malfunction fault.
        /// </summary>
        private bool HasMerlinErrors()
        {
            return ((!_merlinWeightParameter.Merlin1Online) || (!_merlinWeightParameter.Merlin2Online));
        }

        /// <summary>
        /// Latches each load-cell fault: once Raised, it stays active after its code returns to
        /// zero, until FaultButtonClickedCommand clears Raised. Trace for cell 1: nonzero code,
        /// Raised false, so Active becomes false, then Raised and Active become true and the text
        /// is filled; next call with code zero sets Active from Raised to true and skips the
        /// branch, so the fault is still shown.
        /// </summary>
        private void HasLoadCellPersistentErrors()
        {
            _faultloadCell1Error.Active = _faultloadCell1Error.Raised;
            if (!_faultloadCell1Error.Raised)
            {
                // Any nonzero code counts as an error; zero leaves both flags false. The text is
                // filled only when this branch runs, so it describes the code seen at the moment
                // of latching, not later codes.
                _faultloadCell1Error.Raised = _faultloadCell1Error.Active = ((int)_merlinWeightParameter.Loadcell1Error != 0) ? true : false;
                PopulateLoadCell1Errors();
            }
            _faultloadCell2Error.Active = _faultloadCell2Error.Raised;
            if (!_faultloadCell2Error.Raised)
            {
                _faultloadCell2Error.Raised = _faultloadCell2Error.Active = ((int)_merlinWeightParameter.Loadcell2Error != 0) ? true : false;
                PopulateLoadCell2Errors();
            }
            _faultloadCell3Error.Active = _faultloadCell3Error.Raised;
            if (!_faultloadCell3Error.Raised)
            {
                _faultloadCell3Error.Raised = _faultloadCell3Error.Active = ((int)_merlinWeightParameter.Loadcell3Error != 0) ? true : false;
                PopulateLoadCell3Errors();
            }
            _faultloadCell4Error.Active = _faultloadCell4Error.Raised;
            if (!_faultloadCell4Error.Raised)
            {
                _faultloadCell4Error.Raised = _faultloadCell4Error.Active = ((int)_merlinWeightParameter.Loadcell4Error != 0) ? true : false;
                PopulateLoadCell4Errors();
            }
            _faultloadCell5Error.Active = _faultloadCell5Error.Raised;
            if (!_faultloadCell5Error.Raised)
            {
                _faultloadCell5Error.Raised = _faultloadCell5Error.Active = ((int)_merlinWeightParameter.Loadcell5Error != 0) ? true : false;
                PopulateLoadCell5Errors();
            }
        }

        /// <summary>
        /// Header is the load-cell name, a newline, then the mapped header; a code LoadCellErrorMap
        /// cannot resolve gets the unidentified header and detail. An inactive fault is left
        /// untouched, so text from an earlier latch stays on the object.
        /// </summary>
        private void PopulateLoadCell1Errors()
        {
            if (_faultloadCell1Error.Active)
            {
                if (LoadCellErrorMap.GetDetails(_merlinWeightParameter.Loadcell1Error, out var errorLC1))
                {
                    _faultloadCell1Error.Header = $"{ResourceStrings.EquipmentLoadCell1}\n{errorLC1.Header}";
                    _faultloadCell1Error.Detail = errorLC1.Detail;
                    _faultloadCell1Error.EquipmentName = ResourceStrings.EquipmentLoadCell1;
                }
                else
                {
                    _faultloadCell1Error.Header = $"{ResourceStrings.EquipmentLoadCell1}\n{ResourceStrings.LoadCellErrorUnidentifiedHeader}";
                    _faultloadCell1Error.Detail = $"{ResourceStrings.LoadCellErrorUnidentifiedDetail}";
                    _faultloadCell1Error.EquipmentName = ResourceStrings.EquipmentLoadCell1;
                }
            }
        }

        /// <summary>
        /// Same pattern as the cell 1 method, using the second cell's error code and name.
        /// </summary>
        private void PopulateLoadCell2Errors()
        {
            if (_faultloadCell2Error.Active)
            {
                if (LoadCellErrorMap.GetDetails(_merlinWeightParameter.Loadcell2Error, out var errorLC2))
                {
                    _faultloadCell2Error.Header = $"{ResourceStrings.EquipmentLoadCell2}\n{errorLC2.Header}";
                    _faultloadCell2Error.Detail = errorLC2.Detail;
                }
                else
                {
                    _faultloadCell2Error.Header = $"{ResourceStrings.EquipmentLoadCell2}\n{ResourceStrings.LoadCellErrorUnidentifiedHeader}";
                    _faultloadCell2Error.Detail = $"{ResourceStrings.LoadCellErrorUnidentifiedDetail}";
                }
            }
        }

        private void PopulateLoadCell3Errors()
        {
            if (_faultloadCell3Error.Active)
            {
                if (LoadCellErrorMap.GetDetails(_merlinWeightParameter.Loadcell3Error, out var errorLC3))
                {
                    _faultloadCell3Error.Header = $"{ResourceStrings.EquipmentLoadCell3}\n{errorLC3.Header}";
                    _faultloadCell3Error.Detail = errorLC3.Detail;
                }
                else
                {
                    _faultloadCell3Error.Header = $"{ResourceStrings.EquipmentLoadCell3}\n{ResourceStrings.LoadCellErrorUnidentifiedHeader}";
                    _faultloadCell3Error.Detail = $"{ResourceStrings.LoadCellErrorUnidentifiedDetail}";
                }
            }
        }

        private void PopulateLoadCell4Errors()
        {
            if (_faultloadCell4Error.Active)
            {
                if (LoadCellErrorMap.GetDetails(_merlinWeightParameter.Loadcell4Error, out var errorLC4))
                {
                    _faultloadCell4Error.Header = $"{ResourceStrings.EquipmentLoadCell4}\n{errorLC4.Header}";
                    _faultloadCell4Error.Detail = errorLC4.Detail;
                }
                else
                {
                    _faultloadCell4Error.Header = $"{ResourceStrings.EquipmentLoadCell4}\n{ResourceStrings.LoadCellErrorUnidentifiedHeader}";
                    _faultloadCell4Error.Detail = $"{ResourceStrings.LoadCellErrorUnidentifiedDetail}";
                }
            }
        }

        /// <summary>
        /// Same pattern again for the fifth cell; all five are called only from
        /// HasLoadCellPersistentErrors.
        /// </summary>
        private void PopulateLoadCell5Errors()
        {
            if (_faultloadCell5Error.Active)
            {
                if (LoadCellErrorMap.GetDetails(_merlinWeightParameter.Loadcell5Error, out var errorLC5))
                {
                    _faultloadCell5Error.Header = $"{ResourceStrings.EquipmentLoadCell5}\n{errorLC5.Header}";
                    _faultloadCell5Error.Detail = errorLC5.Detail;
                }
                else
                {
                    _faultloadCell5Error.Header = $"{ResourceStrings.EquipmentLoadCell5}\n{ResourceStrings.LoadCellErrorUnidentifiedHeader}";
                    _faultloadCell5Error.Detail = $"{ResourceStrings.LoadCellErrorUnidentifiedDetail}";
                }
            }
        }

        /// <summary>
        /// Update the active fault list and display
        /// </summary>
        private void EvaluateFaults()
        {
            // While disconnected, every fault in _faults is cleared, including the migration and
            // different-product flags that syncer handlers set, and only the disconnect and
            // pending-operations faults are turned on. Those handler-set flags stay false after
            // reconnection until their events fire again.
            if (!_deviceConnection.ConnectionStatus)
            {
                // disconnect fault only has one source, so turn off all other faults
                _faults.ForEach(f => f.Active = false);
                // then turn on disconnect fault      
                _faultDisconnected.Active = true;
                // Pending operations come from the manager rather than the controller, so they are
                // still reported while disconnected.
                _faultHasPendingOperations.Active = _pendingOperationManager.HasUnexecutedOperations;
            }
            else
            {
                _faultDisconnected.Active = false;
                // Absolute value so either fold direction counts: a position of 5 or -5 raises the
                // fault, 4 or -4 does not.
                _faultAugerUnfolded.Active = Math.Abs(_machineSensorReadingParameter.Fold.Position) >= 5;
                // With the saved LoadCellPersistentFault setting on, the per-cell faults latch;
                // with it off they are forced inactive but their Raised flags are kept, so
                // switching the setting back on shows any earlier latched cell again.
                if (_velmezoSavedProperties.LoadCellPersistentFault)
                {
                    HasLoadCellPersistentErrors();
                }
                else
                {
                    _faultloadCell3Error.Active = _faultloadCell2Error.Active = _faultloadCell1Error.Active = _faultloadCell5Error.Active = _faultloadCell4Error.Active = false;
                }
                // Both Merlin units online is the only case that clears this fault.
                _faultLoadCellMalfunction.Active = ((!_merlinWeightParameter.Merlin1Online) || (!_merlinWeightParameter.Merlin2Online));
                // Front and back overload come from one enum value, so at most one of them is
                // active.
                _faultOverloadedBack.Active = _merlinWeightParameter.OverloadedState == OverloadedState.OverloadedBack;
                _faultOverloadedFront.Active = _merlinWeightParameter.OverloadedState == OverloadedState.OverloadedFront;
                _faultFileSystemTestFailure.Active = _machineStatusParameter.NandTestResult == NandTestResult.Failed;
                _faultControllerUninitialized.Active = _machineStatusParameter.MasterDataInitializeState == MasterDataInitializeState.Required;
                // These three checks and the first half of the next line compare the syncer's
                // single CurrentState with distinct states, so at most one of them is true; the
                // different-product fault can also be raised by the part number check.
                _faultMismatchSoftwareVersion.Active = _masterDataSyncer.CurrentState == MasterDataState.FirmwareUpdateRequired;
                _faultFileOperationFailed.Active = _masterDataSyncer.CurrentState == MasterDataState.FileSyncFailure;
                _faultMasterConnectionRequired.Active = _masterDataSyncer.CurrentState == MasterDataState.CrcConversionRequired;
                _faultControllerProgrammedWithDifferentVelmezoProduct.Active = _masterDataSyncer.CurrentState == MasterDataState.ControllerProgrammedWithDifferentVelmezoProduct || SoftwarePartNumberMatchesDifferentVelmezoSoftware;
                // Sensor and auto-control faults are recomputed only for the NoGate layout; under
                // any other layout they keep their last values, which are false after a disconnect
                // and otherwise whatever the last NoGate evaluation set.
                if (_machineStatusParameter.HarnessLayout == HarnessLayout.NoGate)
                {
                    // All four sensors in error is reported as one harness fault that hides the
                    // single ones. Example: only Fold and Gate in error gives harness false, so
                    // the fold and gate faults are active; all four in error gives harness true
                    // and none of the four single faults.
                    _faultSensorHarness.Active = _machineSensorReadingParameter.Fold.ErrorStatus && _machineSensorReadingParameter.SpoutZ.ErrorStatus &&
                        _machineSensorReadingParameter.Gate.ErrorStatus && _machineSensorReadingParameter.Pivot.ErrorStatus;
                    // Relies on the harness flag computed just above, so these lines must stay
                    // after it.
                    _faultFoldSensorError.Active = _machineSensorReadingParameter.Fold.ErrorStatus && !_faultSensorHarness.Active;
                    _faultSpoutZSensorError.Active = _machineSensorReadingParameter.SpoutZ.ErrorStatus && !_faultSensorHarness.Active;
                    _faultGateSensorError.Active = _machineSensorReadingParameter.Gate.ErrorStatus && !_faultSensorHarness.Active;
                    _faultPivotSensorError.Active = _machineSensorReadingParameter.Pivot.ErrorStatus && !_faultSensorHarness.Active;
                    _faultAutoControlsDisabled.Active = _machineStatusParameter.AutoControlsDisabled;
                    // Limp mode ignores the harness flag, so it stays active alongside the harness
                    // fault whenever fold or spout Z is in error, and also whenever auto controls
                    // are disabled.
                    _faultFoldLimpMode.Active = _machineStatusParameter.AutoControlsDisabled || _machineSensorReadingParameter.Fold.ErrorStatus || _machineSensorReadingParameter.SpoutZ.ErrorStatus;
                    // Needs an automatic close mode on, a gate sensor error and auto controls
                    // still enabled, so it is never active together with the
                    // auto-controls-disabled fault.
                    _faultAutoGate.Active = (_unloadWeightChangeParameter.TargetGateCloseEnabled || _unloadWeightChangeParameter.SpeedDeterminedCloseEnabled) && _machineSensorReadingParameter.Gate.ErrorStatus &&
                        !_machineStatusParameter.AutoControlsDisabled;
                    // Same rule for the pivot: auto-up requested, pivot sensor in error and auto
                    // controls still enabled.
                    _faultAutoPivotFold.Active = _machineSensorReadingParameter.Pivot.AutoUp && _machineSensorReadingParameter.Pivot.ErrorStatus &&
                        !_machineStatusParameter.AutoControlsDisabled;
                    _faultAutoFoldFail.Active = _machineStatusParameter.AutoFoldFail;
                }
                _faultHasPendingOperations.Active = _pendingOperationManager.HasUnexecutedOperations;
                // Hidden while a data migration is in progress, even in low-bandwidth mode.
                _faultFileSyncing.Active = _sendingEngine.LowBandwidthMode && !_dataMigrationInProgress.Active;
            }

            // A new list each time; the ActiveFaults setter compares it element by element and
            // only notifies when the faults or their order changed.
            ActiveFaults = _faults.Where(f => f.Active).ToList();
            // Reads the property just assigned, which is either the new list or an equal old one,
            // so the result is the same in both cases.
            NoFaultsData.Active = !ActiveFaults.Any();
        }

        /// <summary>
        /// List of active faults
        /// </summary>
        public List<IFault> ActiveFaults
        {
            get { return _activefaults; }
            set
            {
                // SequenceEqual compares the fault objects in order, so the same faults in the
                // same order raise no PropertyChanged and bindings keep the old list instance.
                if (_activefaults.SequenceEqual(value))
                    return;
                _activefaults = value;
                RaisePropertyChanged(nameof(ActiveFaults));
            }
        }

        /// <summary>
        /// Created on first access and cached, so every binding gets the same Command instance.
        /// </summary>
        public Command<IFault> FaultButtonClickedCommand
        {
            get { return _faultButtonClickedCommand ?? (_faultButtonClickedCommand = new Command<IFault>(async f =>
            {
                // Faults without an Action only show a single alert with their header and detail;
                // no state is changed.
                if (f.Action == null)
                {
                    _userDialogs.Alert(new AlertConfig { Title = f.Header, Message = f.Detail });
                    return;
                }
                // The confirm dialog uses the fault's own OK and cancel texts; a true result means
                // the user chose OK.
                if (await _userDialogs.ConfirmAsync(new ConfirmConfig { Title = f.Header, Message = f.Detail, OkText = f.OkMessage, CancelText = f.CancelMessage }))
                {
                    // Raised is cleared before the action and re-evaluation so a latched load-cell
                    // fault whose code is now zero drops out of ActiveFaults; one still in error
                    // latches again at once.
                    f.Raised = false;
                    f.Action();
                    EvaluateFaults();
                }
                else
                {
                    // Declining the cloud-connection fault offers a second prompt. The fault is
                    // recognised by comparing header text, so changing either that resource string
                    // or the fault's Header breaks the match; choosing Stop stores
                    // ICloudStopLoginNotification, Keep changes nothing.
                    if (f.Header == ResourceStrings.FaultICloudConnectionHeader)
                    {
                        if (await _userDialogs.ConfirmAsync(ResourceStrings.ICloudStopLoginNotificationPopUp, null, "Stop", "Keep"))
                        {
                            _velmezoSavedProperties.ICloudStopLoginNotification = true;
                        }
                    }
                }
            }));}
        }

        /// <summary>
        /// Looks up IHasInternetService from the running MAUI application's service provider at
        /// call time. A missing application, handler, context or service returns false, as does any
        /// exception from the lookup or the check, so false does not tell being offline apart from
        /// being unable to check.
        /// </summary>
        private async Task<bool> CheckInternetAsync()
        {
            try
            {
                var checkInternetService = Application.Current?.Handler?.MauiContext?.Services?.GetService<IHasInternetService>();
                if (checkInternetService == null)
                    return false;
                return await checkInternetService.CheckForInternetConnection();
            }
            catch (Exception) { return false; }
        }
    }
}
