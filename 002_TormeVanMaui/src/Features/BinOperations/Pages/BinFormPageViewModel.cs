/*
 * View model for a form that adds a new bin or edits an existing one. OnAttributesReceived has to
 * run before the page appears: it resolves the data services for the page's data type and builds
 * TempBin, and OnAppearingAsync subscribes to that object. The name and capacity prompts write
 * into TempBin, and each change re-checks whether Save can run. Save and Delete turn the form into
 * FarmOperation records for the pending operation queuer, then navigate back. Save returns the
 * first queued operation as the navigation result.
 */
using System.ComponentModel;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.BinOperations.Enums;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;
using RenviRio.Communication;

namespace TormeVan.Maui.Features.BinOperations.Pages
{
    public partial class BinFormPageViewModel : BasePageViewModel
    {
        [ObservableProperty] private IUnitSettings _unitSettings;
        /// <summary>
        /// Working bin bound to the form. Validation, Save and the prompts all read or write this
        /// object, not the original.
        /// </summary>
        [ObservableProperty] private Bin _tempBin;
        [ObservableProperty] private bool _isBinEditMode;

        /// <summary>
        /// When set, IsNotDefault becomes false and EnterBinNameCommand is disabled, so the default
        /// bin's name cannot be changed through the prompt.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsNotDefault))]
        [NotifyCanExecuteChangedFor(nameof(EnterBinNameCommand))]
        private bool _isDefault;

        /// <summary>
        /// The original bin in edit mode. Save compares it with TempBin, and Delete queues it.
        /// </summary>
        private Bin _binToEdit;
        private readonly List<FarmOperation> _farmOperations = [];
        /// <summary>
        /// Makes the queued-changes alert show only once per view model instance, even if the page
        /// appears several times.
        /// </summary>
        private bool _viewOnlyAlertDisplayed;
        private IServiceResolver _serviceResolver;
        private IUserDialogs _userDialogs;
        private IOperationModeManager _operationModeManager;
        private IActiveFarmObjects _activeFarmObjects;
        private IDataManager _dataManager;
        private IPendingOperationQueuer _pendingOperationQueuer;

        private bool IsNotDefault => !IsDefault;
        private bool IsConnectedAsMaster => _operationModeManager.IsConnectedAsMaster;

        /// <summary>
        /// Compares by Id. With no active bin the left side is null, so this is false whenever
        /// TempBin has an Id.
        /// </summary>
        private bool IsActiveBin => _activeFarmObjects.ActiveBin?.Id == TempBin?.Id;

        /// <summary>
        /// CanExecute for SaveCommand. TempBin_PropertyChanged re-evaluates it on every TempBin
        /// change.
        /// </summary>
        private bool IsBinValid => TempBin != null &&
                                   Verify.Name(TempBin.Name) &&
                                   Verify.BinVolumeCapacity(TempBin.VolumeCapacityBushels);

        public BinFormPageViewModel(IUserDialogs userDialogs,
            IOperationModeManager operationModeManager,
            BasePageService basePageService, IServiceResolver serviceResolver, IActiveFarmObjects activeFarmObjects,
            IUnitSettings unitSettings) : base(basePageService)
        {
            _userDialogs = userDialogs;
            _serviceResolver = serviceResolver;
            _operationModeManager = operationModeManager;
            _activeFarmObjects = activeFarmObjects;
            _operationModeManager = operationModeManager;
            UnitSettings = unitSettings;
        }

        protected override Task OnAttributesReceived(object attributes)
        {
            // Other attribute types go straight to the base class, so TempBin stays unset.
            if (attributes is not BinFormPageViewModelAttributes attributesModel)
            {
                return base.OnAttributesReceived(attributes);
            }

            // The data manager and queuer are resolved per PageDataType, not injected, so one page
            // can write to different targets.
            _dataManager = _serviceResolver.GetDataManager(attributesModel.PageDataType);
            _pendingOperationQueuer = _serviceResolver.GetPendingOperationQueuer(attributesModel.PageDataType);

            switch (attributesModel.Action)
            {
                case AddBinPageViewModelAction.Add:
                    IsBinEditMode = false;
                    // The new bin gets a default capacity but no Id. Save assigns a fresh Guid
                    // when it builds the AddBin operation.
                    TempBin = new Bin { VolumeCapacityBushels = EConstants.DEFAULT_BIN_VOLUME_CAPACITY_BUSHELS };
                    break;
                case AddBinPageViewModelAction.Edit:
                    IsBinEditMode = true;
                    _binToEdit = attributesModel.BinToEdit;
                    // The default bin is recognised by the fixed DefaultGuid Id.
                    IsDefault = _binToEdit.Id.Equals(EConstants.DefaultGuid);
                    // A shallow copy keeps form edits away from _binToEdit, so Save can still
                    // detect what changed.
                    TempBin = _binToEdit.ShallowCopy();
                    break;
                default: throw new ArgumentException("Invalid AddBinPageViewModelAction");
            }

            // The IsDefault setter only notifies when its value changes. An Add, or an Edit of a
            // non-default bin, leaves it false, so this call refreshes the command state for the
            // new bin.
            EnterBinNameCommand.NotifyCanExecuteChanged();

            return base.OnAttributesReceived(attributes);
        }

        public override Task OnAppearingAsync()
        {
            // Needs TempBin from OnAttributesReceived. It is paired with the unsubscribe in
            // OnDisappearingAsync.
            TempBin.PropertyChanged += TempBin_PropertyChanged;

            // Runs the alert without awaiting it, so appearing is not delayed. The flag is set
            // before the await, so a second appearance cannot start another alert.
            _ = Task.Run(async () =>
            {
                if (!IsConnectedAsMaster && !_viewOnlyAlertDisplayed)
                {
                    _viewOnlyAlertDisplayed = true;
                    await _userDialogs.AlertAsync(
                        new AlertConfig
                        {
                            Title = ResourceStrings.ChangesWillBeQueued,
                            Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
                        });
                }
            });

            return base.OnAppearingAsync();
        }

        public override Task OnDisappearingAsync()
        {
            TempBin.PropertyChanged -= TempBin_PropertyChanged;
            return base.OnDisappearingAsync();
        }

        [RelayCommand(CanExecute = nameof(IsBinValid))]
        private async Task Save()
        {
            if (IsBinEditMode)
            {
                // Queues an update only when something differs. Example: same name and a capacity
                // of 1000 on both copies queues nothing, and navigation returns null.
                if (_binToEdit.Name != TempBin.Name ||
                    Math.Abs(_binToEdit.VolumeCapacityBushels - TempBin.VolumeCapacityBushels) != 0)
                {
                    TempBin.LastModifiedDate = DateTime.UtcNow;
                    _farmOperations.Add(new FarmOperation(FarmOperationType.UpdateBin, TempBin));
                }
            }
            else
            {
                // Add mode queues a newly built Bin with a new Guid and timestamp, not TempBin
                // itself.
                _farmOperations.Add(new FarmOperation(FarmOperationType.AddBin,
                    new Bin
                    {
                        Id = Guid.NewGuid(),
                        Name = TempBin.Name,
                        VolumeCapacityBushels = TempBin.VolumeCapacityBushels,
                        LastModifiedDate = DateTime.UtcNow
                    }));
            }

            if (_farmOperations.Count > 0)
            {
                // Each FarmOperation is cast to IPendingOperation and the whole batch is queued in
                // one call.
                await _pendingOperationQueuer.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());
            }

            // Passes the first operation back, or null when nothing was queued.
            await NavigateBackAsync(_farmOperations.FirstOrDefault(), false);
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await NavigateBackAsync(null, false);
        }

        [RelayCommand]
        private async Task Delete()
        {
            // The bin currently in use cannot be deleted. The user gets an explanation and the
            // page stays open.
            if (IsBinEditMode && IsActiveBin)
            {
                await _userDialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.CannotDeleteActiveBin, Message = ResourceStrings.CannotDeleteActiveBinMessage
                });
                return;
            }

            if (await _userDialogs.ConfirmAsync(new ConfirmConfig { Title = "Delete Bin", Message = "Are you sure you want to delete the bin?", OkText = "Delete Bin", CancelText = "Cancel" }))
            {
                // In add mode there is nothing stored yet, so confirming only discards the form.
                if (IsBinEditMode)
                {
                    await _pendingOperationQueuer.QueueOperation(
                        new FarmOperation(FarmOperationType.DeleteBin, _binToEdit));
                }
                await NavigateBackAsync(null, false);
            }
        }

        [RelayCommand(CanExecute = nameof(IsNotDefault))]
        private async Task EnterBinName()
        {
            // Prefilled with the current name and limited to 31 characters. Verify.Name checks the
            // result before it replaces the name.
            var result = await _userDialogs.PromptAsync(new PromptConfig
            {
                Title = "Enter New Bin Name",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.Name,
                MaxLength = 31,
                Text = TempBin.Name
            });

            if (result.Ok)
            {
                if (Verify.Name(result.Text))
                {
                    TempBin.Name = result.Text;
                }
                else
                {
                    await _userDialogs.AlertAsync("Bin name cannot be empty");
                }
            }
        }

        [RelayCommand]
        private async Task EnterBinVolumeCapacity()
        {
            var result = await _userDialogs.PromptAsync(new PromptConfig
            {
                Title = $"Enter Volume Capacity ( {UnitSettings.VolumeUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.DecimalNumber
            });

            if (result.Ok)
            {
                // Input is taken in the selected volume unit and converted to bushels before
                // validation. If parsing fails, TryParse leaves volumeCapacity at 0, and
                // Verify.BinVolumeCapacity decides whether 0 is accepted.
                if (double.TryParse(result.Text, out var volumeCapacity))
                {
                    volumeCapacity = UnitManager.ConvertFromSelectedVolumeToBushels(volumeCapacity);
                }

                if (Verify.BinVolumeCapacity(volumeCapacity))
                {
                    // Decimals are trimmed before storing. Setting the property raises
                    // PropertyChanged, which updates the Save button.
                    TempBin.VolumeCapacityBushels = ControllerValueFormatter.LimitVolumeDecimals(volumeCapacity);
                }
                else
                {
                    await _userDialogs.AlertAsync("Invalid Bin Volume Capacity");
                }
            }
        }

        private void TempBin_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on TempBin re-evaluates IsBinValid, so Save enables or disables
            // as the form is edited.
            SaveCommand.NotifyCanExecuteChanged();
        }
    }
}
