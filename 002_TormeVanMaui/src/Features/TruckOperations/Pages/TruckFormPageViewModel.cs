/*
 * Drives a form that creates a new truck or edits a copy of an existing one, including splitting
 * it into compartments that are themselves Truck objects linked back through ParentId.
 * OnAttributesReceived picks the data manager and pending-operation queuer for the page's data
 * type and builds TempTruck. OnAppearingAsync then hooks change events on TempTruck and its
 * compartments, and the prompt commands write converted kilogram values into it. Nothing is
 * persisted until Save turns the differences into FarmOperation records, queues them, and hands
 * the first one back when navigating away. Compartment edits happen on another page and come back
 * through OnAttributesReceivedReversed.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Features.TruckOperations.Enums;
using TormeVan.Maui.Features.TruckOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Truck = TormeVan.Farm.FarmObjects.Truck;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class TruckFormPageViewModel : BasePageViewModel
{
    #region Variables

    /// <summary>
    /// Supplies the display weight and volume units and the converter that the prompt commands use
    /// to turn entries into kilograms.
    /// </summary>
    [ObservableProperty] private IUnitSettings _unitSettings;
    [ObservableProperty] private bool _isTruckEditMode;
    /// <summary>
    /// True when the edited truck's Id equals EConstants.DefaultGuid. Through NotIsDefault it
    /// disables EnterTruckNameCommand, and it also hides the add-compartment control.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(NotIsDefault)), NotifyCanExecuteChangedFor(nameof(EnterTruckNameCommand))] private bool _isDefault;
    public Truck Truck { get; set; } = new Truck();
    /// <summary>
    /// Working copy the form binds to: a fresh truck in add mode, or a DeepCopy of the truck to
    /// edit in edit mode. Each replacement of it re-raises IsTruckValid.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsTruckValid))] private Truck _tempTruck;
    [ObservableProperty] public bool _showOrHideSingleTruckWeightAlarm = true;
    [ObservableProperty] private bool _showTotalWeightCapacityForCompartments;
    [ObservableProperty] public bool _showAddCompartment = true;

    private bool NotIsDefault => !IsDefault;

    /// <summary>
    /// Compares ids only, so an edited deep copy still matches the active truck it was copied from.
    /// </summary>
    private bool IsActiveTruck => _activeFarmObjects.ActiveTruck?.Id == TempTruck?.Id;

    private bool IsTruckValid => IsValidTruck(TempTruck);

    /// <summary>
    /// Returns a new empty collection when TempTruck is null, so bindings never receive null. The
    /// setter does nothing in that case.
    /// </summary>
    public ObservableCollection<Truck> Compartments
    {
        get => TempTruck?.Compartments ?? [];
        set
        {
            if (TempTruck != null)
            {
                TempTruck.Compartments = value;
                OnPropertyChanged(nameof(Compartments));
            }
        }
    }

    /// <summary>
    /// Operations gathered by Save and queued together. The first one is passed back to the
    /// previous page.
    /// </summary>
    private readonly List<FarmOperation> _farmOperations = [];
    /// <summary>
    /// The truck handed in for editing. It stays null in add mode, which is why Delete reads its Id
    /// with the null-conditional operator.
    /// </summary>
    private Truck _truckToEdit;

    private readonly IServiceResolver _serviceResolver;
    private readonly IUserDialogs _dialogs;
    private readonly IOperationModeManager _operationModeManager;
    private readonly IActiveFarmObjects _activeFarmObjects;
    /// <summary>
    /// _dataManager and _pendingOperationQueuer are chosen per page data type in
    /// OnAttributesReceived, so they are null until that method runs.
    /// </summary>
    private IDataManager _dataManager;
    private IPendingOperationQueuer _pendingOperationQueuer;
    private readonly ILog _logger;
    [ObservableProperty] private ILoad _tempLoad;

    #endregion Variables

    #region CTOR

    public TruckFormPageViewModel(
        BasePageService basePageService,
        IOperationModeManager operationModeManager,
        IServiceResolver serviceResolver,
        IUserDialogs dialogs,
        IActiveFarmObjects activeFarmObjects,
        ILogProvider logProvider,
        IUnitSettings unitSettings)
        : base(basePageService)
    {
        _serviceResolver = serviceResolver;
        _dialogs = dialogs;
        _operationModeManager = operationModeManager;
        _activeFarmObjects = activeFarmObjects;
        UnitSettings = unitSettings;
        _logger = logProvider.GetLogger<TruckFormPageViewModel>();
    }

    #endregion CTOR

    #region Overrides

    /// <summary>
    /// Attributes of any other type go straight to the base class without touching the truck or the
    /// services.
    /// </summary>
    protected override Task OnAttributesReceived(object attributes)
    {
        if (attributes is not TruckFormPageViewModelAttributes truckFormPageViewModelAttributes)
        {
            return base.OnAttributesReceived(attributes);
        }

        _dataManager = _serviceResolver.GetDataManager(truckFormPageViewModelAttributes.PageDataType);
        _pendingOperationQueuer = _serviceResolver.GetPendingOperationQueuer(truckFormPageViewModelAttributes.PageDataType);

        switch (truckFormPageViewModelAttributes.Action)
        {
            case TruckFormPageViewModelAction.Add:
                {
                    IsTruckEditMode = false;
                    ShowAddCompartment = true;
                    // A new truck gets a fresh Id and TruckloadId, the default capacity, and all
                    // four alarms at 0.
                    TempTruck = new Truck
                    {
                        Id = Guid.NewGuid(),
                        TruckloadId = Guid.NewGuid(),
                        WeightCapacityKg = EConstants.DEFAULT_TRUCK_WEIGHT_CAPACITY_KG,
                        WeightAlarm1Kg = 0,
                        WeightAlarm2Kg = 0,
                        WeightAlarm3Kg = 0,
                        WeightAlarm4Kg = 0,
                        LastModifiedDate = DateTime.UtcNow
                    };
                }
                break;
            case TruckFormPageViewModelAction.Edit:
                IsTruckEditMode = true;
                _truckToEdit = truckFormPageViewModelAttributes.TruckToEdit;
                // The default truck is recognised only by its Id. It can neither be renamed nor
                // split into compartments.
                IsDefault = _truckToEdit.Id.Equals(EConstants.DefaultGuid);
                ShowAddCompartment = !IsDefault;
                // Edits go to a deep copy, so the original stays untouched unless Save copies
                // values back onto the active truck.
                TempTruck = _truckToEdit.DeepCopy();
                _logger.Info("ShowAddCompartment: " + ShowAddCompartment);
                break;
        }
        // Queued rather than called, so compartment totals are refreshed from the data manager
        // after this method has returned.
        MainThread.BeginInvokeOnMainThread(UpdateTotalWeightCapacity);

        return base.OnAttributesReceived(attributes);
    }

    /// <summary>
    /// Relies on OnAttributesReceived having set TempTruck. The PropertyChanged handlers attached
    /// here are removed in OnDisappearingAsync, so each appearance adds them once, including when
    /// returning from EditCompartmentPage.
    /// </summary>
    public override Task OnAppearingAsync()
    {
        TempTruck.PropertyChanged += TempTruck_PropertyChanged;

        // If I have any compartments, hide the individual alarms for the truck.
        ShowOrHideSingleTruckWeightAlarm = !TempTruck.Compartments.Any();
        // Example: a truck with three compartments hides the single-truck alarms and shows the
        // summed compartment capacity instead.
        ShowTotalWeightCapacityForCompartments = TempTruck.Compartments.Any();

        if (TempTruck.Compartments?.Count > 0)
        {
            TempTruck.Compartments.CollectionChanged += Compartments_CollectionChanged;
            foreach (Truck comp in TempTruck.Compartments)
            {
                _logger.Info($"Compartment Capacity:{comp.WeightCapacityKg}");
                // Each compartment's property changes are routed to Compartment_PropertyChanged,
                // which writes the compartment back into the list so bound views refresh.
                comp.PropertyChanged += Compartment_PropertyChanged;
            }
            // Reassigning the same collection through the setter raises a Compartments change, so
            // the list rebinds after coming back from another page.
            Compartments = TempTruck.Compartments;
            // Force UI update when coming back to this page
            OnPropertyChanged(nameof(Compartments));
            TempTruck.RefreshParentTruckAccumulatedKg();
        }

        return base.OnAppearingAsync();
    }

    /// <summary>
    /// Receives the compartment returned from EditCompartmentPage. Its slot comes from the number
    /// in its name, so "T1(3)" gives index 2, and a name without a parsable number gives 0. The
    /// parent's capacity is then rebuilt as the sum: compartments of 5000, 4000 and 3000 kg give
    /// 12000.
    /// </summary>
    protected override Task OnAttributesReceivedReversed(object attributes)
    {
        if (attributes is Truck truck)
        {
            int index = GetCompartmentIndex(truck);
            // An index at or past the end skips the replacement, but the capacity sum is still
            // recomputed.
            if (index < TempTruck.Compartments.Count)
            {
                TempTruck.Compartments[index] = truck;
            }
            TempTruck.WeightCapacityKg = TempTruck.Compartments.Sum(c => c.WeightCapacityKg);
        }
        return base.OnAttributesReceivedReversed(attributes);
    }

    /// <summary>
    /// Detaches the PropertyChanged handlers from the truck and from each compartment present at
    /// this moment.
    /// </summary>
    public override Task OnDisappearingAsync()
    {
        // Remove event handlers to prevent memory leaks
        TempTruck.PropertyChanged -= TempTruck_PropertyChanged;
        foreach (Truck comp in TempTruck.Compartments)
        {
            comp.PropertyChanged -= Compartment_PropertyChanged;
        }
        return base.OnDisappearingAsync();
    }

    #endregion Overrides

    #region Truck Commands

    /// <summary>
    /// Only asks when there is something to clear. Setting AccumulatedWeightKg to 0 here is what
    /// makes Save queue a Clear operation in edit mode.
    /// </summary>
    [RelayCommand]
    private async Task ClearWeight()
    {
        if (TempTruck.AccumulatedWeightKg != 0)
        {
            bool confirmed = await _dialogs.ConfirmAsync("Are you sure you want to clear the accumulated amounts?", "Clear Truck", "Clear Truck", "Cancel");
            if (confirmed)
            {
                TempTruck.AccumulatedWeightKg = 0;
            }
        }
    }

    /// <summary>
    /// Rejects an invalid truck with the capacity warning before anything is queued. In edit mode
    /// it compares TempTruck with the original to decide on Put and Clear operations, and copies
    /// values onto the active truck when they are the same truck. In add mode it builds a separate
    /// truck for a Post. The queued operations then go out as one batch, and the first is returned
    /// to the previous page.
    /// </summary>
    [RelayCommand]
    private async Task Save()
    {
        if (!IsValidTruck(TempTruck))
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = "Warning",
                Message = ResourceStrings.MaxTruckCapacityReached
            }).ConfigureAwait(true);

            return;
        }

        var isAnyCompartmentAddedOrRemoved = false;
        // Null compartment lists are replaced with empty ones, so the count comparisons and loops
        // below need no null checks.
        TempTruck.Compartments ??= [];
        if (IsTruckEditMode)
        {
            _truckToEdit.Compartments ??= [];

            _activeFarmObjects.ActiveTruck.Compartments ??= [];

            // This flag is true for any change of name, capacity, truckload, alarm or compartment
            // count, or for any compartment with CompartmentAlarmChanged set. Each Math.Abs(...) >
            // 0 test is plain inequality.
            isAnyCompartmentAddedOrRemoved =
                _truckToEdit.Name != TempTruck.Name ||
                Math.Abs(_truckToEdit.WeightCapacityKg - TempTruck.WeightCapacityKg) > 0 ||
                _truckToEdit.TruckloadId != TempTruck.TruckloadId ||
                Math.Abs(_truckToEdit.WeightAlarm1Kg - TempTruck.WeightAlarm1Kg) > 0 ||
                Math.Abs(_truckToEdit.WeightAlarm2Kg - TempTruck.WeightAlarm2Kg) > 0 ||
                Math.Abs(_truckToEdit.WeightAlarm3Kg - TempTruck.WeightAlarm3Kg) > 0 ||
                Math.Abs(_truckToEdit.WeightAlarm4Kg - TempTruck.WeightAlarm4Kg) > 0 ||
                _truckToEdit.Compartments.Count != TempTruck.Compartments.Count ||
                TempTruck.Compartments.Any(c => c.CompartmentAlarmChanged);

            if (isAnyCompartmentAddedOrRemoved)
            {
                _logger.Info("add or Remove from farm operation if compartment list has changed");
                TempTruck.LastModifiedDate = DateTime.UtcNow;
                // One Put carries the whole edited truck with its compartments, stamped with the
                // current UTC time.
                _farmOperations.Add(new FarmOperation(FarmOperationType.Put, TempTruck));
            }

            //This if for when trucks get delivered of grain.
            if (Math.Abs(_truckToEdit.AccumulatedWeightKg - TempTruck.AccumulatedWeightKg) > 0 && TempTruck.AccumulatedWeightKg == 0)
            {
                _farmOperations.Add(new FarmOperation(FarmOperationType.Clear, _truckToEdit));
            }

            // Union Active Truck
            if (_activeFarmObjects.ActiveTruck?.Id == TempTruck.Id)
            {
                _activeFarmObjects.ActiveTruck.Name = TempTruck.Name;
                _activeFarmObjects.ActiveTruck.WeightCapacityKg = TempTruck.WeightCapacityKg;
                _activeFarmObjects.ActiveTruck.WeightAlarm1Kg = TempTruck.WeightAlarm1Kg;
                _activeFarmObjects.ActiveTruck.WeightAlarm2Kg = TempTruck.WeightAlarm2Kg;
                _activeFarmObjects.ActiveTruck.WeightAlarm3Kg = TempTruck.WeightAlarm3Kg;
                _activeFarmObjects.ActiveTruck.WeightAlarm4Kg = TempTruck.WeightAlarm4Kg;

                _logger.Info("We have edited the Truck, now let's edit each compartment as a separate truck");
                //I added this to make sure that the total weight capacity is updated. This results in the active truck
                // not updating the summary data unless the main truck have the same compartment list.
                _activeFarmObjects?.ActiveTruck?.Compartments.Clear();
                // After this loop the active truck holds the same compartment instances as
                // TempTruck, not copies.
                foreach (Truck compartment in TempTruck?.Compartments!)
                {
                    _activeFarmObjects?.ActiveTruck?.Compartments.Add(compartment);
                }
            }
        }
        else
        {
            // Any exception while building the new truck is logged and swallowed. _farmOperations
            // then gets no Post, so only the navigation back happens.
            try
            {
                TempTruck.Compartments ??= [];
                // Queued to the main thread, so it need not have run before truckToAdd reads
                // WeightCapacityKg below.
                MainThread.BeginInvokeOnMainThread(UpdateTotalWeightCapacity);
                TempTruck.RefreshParentTruckAccumulatedKg();
                //Create a copy without the reference so it doesn't update when changing the alarms in the compartments
                Truck truckToAdd = new Truck
                {
                    Id = TempTruck.Id,
                    Name = TempTruck.Name,
                    TruckloadId = TempTruck.TruckloadId,
                    WeightCapacityKg = TempTruck.WeightCapacityKg,
                    WeightAlarm1Kg = Convert.ToUInt32(TempTruck.WeightAlarm1Kg),
                    WeightAlarm2Kg = Convert.ToUInt32(TempTruck.WeightAlarm2Kg),
                    WeightAlarm3Kg = Convert.ToUInt32(TempTruck.WeightAlarm3Kg),
                    WeightAlarm4Kg = Convert.ToUInt32(TempTruck.WeightAlarm4Kg),
                    Compartments = new(TempTruck.Compartments),
                    LastModifiedDate = DateTime.UtcNow
                };
                _logger.Info("If I have added compartment while creating the truck, update the parent id and parent name.");
                // new(TempTruck.Compartments) is a new collection holding the same compartment
                // objects. The renaming below therefore also changes the compartments still held
                // by TempTruck.
                if (truckToAdd.Compartments?.Count > 0)
                {
                    for (int i = 0; i < truckToAdd.Compartments.Count; i++)
                    {
                        Truck compartment = truckToAdd.Compartments[i];
                        // Compartments are renamed in list order with a space before the number:
                        // parent "Grain" gives "Grain (1)", "Grain (2)". Each also gets its own
                        // TruckloadId instead of the parent's.
                        compartment.Name = $"{truckToAdd.Name} ({i + 1})";
                        compartment.ParentId = truckToAdd.Id;
                        compartment.TruckloadId = Guid.NewGuid();
                    }
                }

                _farmOperations.Add(new FarmOperation(FarmOperationType.Post, truckToAdd));
            }
            catch (Exception ex)
            {
                _logger.Error("Error while creating compartments:" + ex.Message);
            }
        }

        //Queue Database Operations
        if (_farmOperations.Count > 0)
        {
            // Operations are cast to IPendingOperation and queued in a single call, in the order
            // they were added.
            await _pendingOperationQueuer.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList()).ConfigureAwait(true);
        }
        _logger.Info("Now update the total weight capacity.");
        MainThread.BeginInvokeOnMainThread(UpdateTotalWeightCapacity);
        // FirstOrDefault gives null when nothing was queued, for example after an edit with no
        // changes.
        await NavigateBackAsync(_farmOperations.FirstOrDefault()).ConfigureAwait(true);
    }

    /// <summary>
    /// Refuses when the form edits the active truck, or the truck whose compartment is active.
    /// After confirmation, a Delete is queued only in edit mode. In add mode the unsaved truck is
    /// simply dropped by navigating back.
    /// </summary>
    [RelayCommand]
    private async Task Delete()
    {
        if (IsTruckEditMode && IsActiveTruck)
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.CannotDeleteActiveTruck,
                Message = ResourceStrings.CannotDeleteActiveTruckMessage
            }).ConfigureAwait(true);
            return;
        }
        // Catches the case where a compartment of this truck is the active one, because that
        // compartment's ParentId equals the edited truck's Id.
        if (_activeFarmObjects.ActiveTruck.ParentId.HasValue &&
            _activeFarmObjects.ActiveTruck.ParentId == _truckToEdit?.Id)
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.CannotDeleteActiveTruck,
                Message = ResourceStrings.CannotDeleteActiveTruckMessage
            }).ConfigureAwait(true);
            return;
        }

        bool confirmed = await _dialogs.ConfirmAsync(new ConfirmConfig
        {
            Title = "Delete Truck",
            Message = "Are you sure you want to delete this truck?",
            OkText = "Delete Truck",
            CancelText = "Cancel"
        }).ConfigureAwait(true);

        if (!confirmed)
        {
            return;
        }

        if (IsTruckEditMode)
        {
            await _pendingOperationQueuer.QueueOperation(new FarmOperation(FarmOperationType.Delete, _truckToEdit)).ConfigureAwait(true);
        }
        await NavigateBackAsync().ConfigureAwait(true);
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await NavigateBackAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// Disabled for the default truck via NotIsDefault. Input is limited to 31 characters. A
    /// cancelled prompt changes nothing, and a name rejected by Verify.Name keeps the old one.
    /// </summary>
    [RelayCommand(CanExecute = nameof(NotIsDefault))]
    private async Task EnterTruckName()
    {
        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = "Enter New Truck Name",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.Name,
            MaxLength = 31,
            Text = TempTruck.Name
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (Verify.Name(response.Text))
            {
                TempTruck.Name = response.Text;
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Name").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// The entry is read in the user's weight unit and stored in whole kilograms. Text that does
    /// not parse leaves kgValue at 0, so acceptance then depends only on
    /// Verify.TruckWeightCapacity(0). Math.Round uses banker's rounding, so 2.5 kg is stored as 2
    /// and 3.5 kg as 4.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckWeightCapacity()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Weight Capacity ( {UnitSettings.WeightUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(value, UnitSettings.WeightUnit);
            }

            if (Verify.TruckWeightCapacity(kgValue))
            {
                TempTruck.WeightCapacityKg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Weight Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Uses the same parse, convert, verify and round steps as the capacity prompt, checked with
    /// Verify.TruckWeightAlarm and written to WeightAlarm1Kg.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckWeightAlarm1()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Weight Alarm 1 ( {UnitSettings.WeightUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(value, UnitSettings.WeightUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm1Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Weight Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Volume-based counterpart of the alarm 1 prompt. It uses the active crop's Density to turn
    /// the entered volume into kilograms.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckVolumeAlarm1()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Volume Alarm 1 ( {UnitSettings.VolumeUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                // The entry, in the selected volume unit, goes to kg at the active crop's density and
                // lands in WeightAlarm1Kg, the same field the weight prompt sets. Whichever of the
                // two prompts ran last decides alarm 1.
                kgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(value, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm1Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Volume Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Weight prompt for alarm 2. It parses, converts to kilograms, verifies and rounds like the
    /// alarm 1 prompt.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckWeightAlarm2()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Weight Alarm 2 ( {UnitSettings.WeightUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(value, UnitSettings.WeightUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm2Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Weight Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Volume prompt for alarm 2. It shares WeightAlarm2Kg with the weight prompt, so the entry
    /// made last is the one kept.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckVolumeAlarm2()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Volume Alarm 2 ( {UnitSettings.VolumeUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(value, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm2Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Volume Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Weight prompt for alarm 3, following the same steps as the other weight alarm prompts.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckWeightAlarm3()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Weight Alarm 3 ( {UnitSettings.WeightUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(value, UnitSettings.WeightUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm3Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Weight Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Volume prompt for alarm 3, converted at the active crop's density into the same
    /// WeightAlarm3Kg field as the weight prompt.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckVolumeAlarm3()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Volume Alarm 3 ( {UnitSettings.VolumeUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(value, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm3Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Volume Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Weight prompt for alarm 4, following the same steps as the other weight alarm prompts.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckWeightAlarm4()
    {
        double kgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Weight Alarm 4 ( {UnitSettings.WeightUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(value, UnitSettings.WeightUnit);
            }

            if (Verify.TruckWeightAlarm(kgValue))
            {
                TempTruck.WeightAlarm4Kg = (uint)Math.Round(kgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Weight Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Volume prompt for alarm 4, converted at the active crop's density into the same
    /// WeightAlarm4Kg field as the weight prompt.
    /// </summary>
    [RelayCommand]
    private async Task EnterTruckVolumeAlarm4()
    {
        double KgValue = 0;

        PromptResult response = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = $"Enter Truck Volume Alarm 4 ( {UnitSettings.VolumeUnit} )",
            OkText = "Save",
            CancelText = "Cancel",
            IsCancellable = true,
            InputType = InputType.DecimalNumber
        }).ConfigureAwait(true);

        if (response.Ok)
        {
            if (double.TryParse(response.Text, out double value))
            {
                KgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(value, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);
            }

            if (Verify.TruckWeightAlarm(KgValue))
            {
                TempTruck.WeightAlarm4Kg = (uint)Math.Round(KgValue);
            }
            else
            {
                await _dialogs.AlertAsync("Invalid Truck Volume Capacity").ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// A truck is valid only when its name, capacity and all four alarms pass Verify and its
    /// compartment capacities sum to at most EConstants.MAX_TRUCK_WEIGHT_CAPACITY_KG. A null truck
    /// is invalid. The sum check is separate from the capacity check, so both limits apply.
    /// </summary>
    private bool IsValidTruck(Truck truck)
    {
        bool isValid = truck != null
                       && Verify.Name(truck.Name)
                       && Verify.TruckWeightCapacity(truck.WeightCapacityKg)
                       && Verify.TruckWeightAlarm(truck.WeightAlarm1Kg)
                       && Verify.TruckWeightAlarm(truck.WeightAlarm2Kg)
                       && Verify.TruckWeightAlarm(truck.WeightAlarm3Kg)
                       && Verify.TruckWeightAlarm(truck.WeightAlarm4Kg);

        if (truck != null && truck.Compartments.Sum(c => c.WeightCapacityKg) > EConstants.MAX_TRUCK_WEIGHT_CAPACITY_KG)
        {
            isValid = false;
        }

        // Logs the compartment sum and the result only for trucks that have compartments.
        if (truck != null && truck.Compartments.Any())
        {
            _logger.Info($"Weight Capacity Compartments Sum:{truck?.Compartments.Sum(c => c.WeightCapacityKg)} isValidated:{isValid}");
        }

        return isValid;
    }

    #endregion Truck Commands

    #region Compartment Commands

    /// <summary>
    /// Raised for any TempTruck property change. It re-evaluates SaveCommand's can-execute state.
    /// </summary>
    private void TempTruck_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// A truck that is itself a compartment, one with a ParentTruck, cannot be split. The add is
    /// refused when either the truck's capacity or its compartment sum, plus one default
    /// compartment, exceeds the maximum. The compartment-count limit is checked next. After
    /// confirmation, the first split adds two compartments at once and later ones add one each.
    /// </summary>
    [RelayCommand]
    private async Task AddCompartment()
    {
        TempTruck.Compartments ??= [];
        if(TempTruck.ParentTruck != null)
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.CannotAddInActiveCompartment,
                Message = ResourceStrings.CannotAddInActiveCompartmentMessage
            }).ConfigureAwait(true);
            return;
        }
        _logger.Info("TempTruck.WeightCapacityKg=" + TempTruck.WeightCapacityKg);
        if ((TempTruck.WeightCapacityKg + EConstants.DEFAULT_COMPARTMENT_WEIGHT_CAPACITY_KG) > EConstants.MAX_TRUCK_WEIGHT_CAPACITY_KG ||
            (TempTruck.Compartments.Sum(c => c.WeightCapacityKg) + EConstants.DEFAULT_COMPARTMENT_WEIGHT_CAPACITY_KG) > EConstants.MAX_TRUCK_WEIGHT_CAPACITY_KG)
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = "Warning",
                Message = ResourceStrings.MaxTruckCapacityReached
            }).ConfigureAwait(true);
        }
        else if (TempTruck?.Compartments.Count + 1 > EConstants.MAX_NUMBER_OF_COMPARTMENTS)
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = "Warning",
                Message = ResourceStrings.MaxNumberOfCompartmentReached
            }).ConfigureAwait(true);
        }
        else
        {
            var confirmed = await _dialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = "Add Compartment",
                Message = "Are you sure you want to Add a compartment?",
                OkText = "Add Compartment",
                CancelText = "Cancel"
            }).ConfigureAwait(true);

            if (confirmed)
            {
                // The count-driven visibility flags are updated by Compartments_CollectionChanged
                // as each compartment is added.
                TempTruck.Compartments.CollectionChanged += Compartments_CollectionChanged;
                // Example: an unsplit truck "T1" gets "T1(1)" and "T1(2)", and with three
                // compartments the next one is "T1(4)". The number comes from the count at
                // creation, and GetCompartmentIndex later reads it back.
                int amountToAdd = TempTruck.Compartments.Count == 0 ? 2 : 1;
                for (int i = 0; i < amountToAdd; i++)
                {
                    Truck compartment = new()
                    {
                        Id = Guid.NewGuid(),
                        Name = $"{ TempTruck.Name}({(TempTruck.Compartments.Count + 1)})",
                        ParentId = TempTruck.Id,
                        TruckloadId = TempTruck.TruckloadId,//Keep the truckload id for when the truck has been filled.
                        WeightCapacityKg = EConstants.DEFAULT_COMPARTMENT_WEIGHT_CAPACITY_KG,
                        WeightAlarm1Kg = 0,
                        WeightAlarm2Kg = 0,
                        WeightAlarm3Kg = 0,
                        WeightAlarm4Kg = 0,
                        LastModifiedDate = DateTime.UtcNow
                    };
                    _logger.Info($"Adding Compartment {compartment.Name}");
                    TempTruck.Compartments.Add(compartment);

                }
            }
        }
    }

    /// <summary>
    /// The compartment is found by Id among TempTruck's compartments. With exactly two, both are
    /// removed and the truck becomes a plain truck again. Otherwise only the compartment whose name
    /// number marks it as the last one may be removed.
    /// </summary>
    [RelayCommand]
    private async Task RemoveCompartment(Guid compartmentId)
    {
        Truck? compartment = Compartments.FirstOrDefault(c => c.Id == compartmentId);
        if (Compartments.Count == 2)
        {
            var confirmed = await _dialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = "Remove Compartments",
                Message = "You only have two compartments, this will remove both and return to a standard Truck. Are you sure you want to remove these compartments?",
                OkText = "Remove Compartment",
                CancelText = "Cancel"
            }).ConfigureAwait(true);

            if (confirmed && compartment != null)
            {
                // Both compartments go in one Clear. Capacity is reset to the default rather than
                // summed because no compartments remain.
                Compartments.Clear();
                TempTruck.WeightCapacityKg = EConstants.DEFAULT_TRUCK_WEIGHT_CAPACITY_KG;
                ShowAddCompartment = true;
                ShowOrHideSingleTruckWeightAlarm = true;
                ShowTotalWeightCapacityForCompartments = false;
                _logger.Info("Removing both compartments because we only had two compartments");
            }
        }
        else if (GetCompartmentIndex(compartment) == (Compartments.Count - 1))
        {
            // Example with "T1(1)", "T1(2)" and "T1(3)": removing "T1(3)" gives index 2, which
            // equals Count - 1, so it is allowed. Removing "T1(2)" gives index 1 and ends at the
            // warning.
            var confirmed = await _dialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = "Remove Compartment",
                Message = "Are you sure you want to remove this compartment?",
                OkText = "Remove Compartment",
                CancelText = "Cancel"
            }).ConfigureAwait(true);

            if (confirmed && compartment != null)
            {
                Compartments.Remove(compartment);
                // Capacity is re-summed on the main thread from the remaining compartments.
                MainThread.BeginInvokeOnMainThread(UpdateTotalWeightCapacity);
                _logger.Info("Removing 1 compartment " + compartment.Name);
            }
        }
        else
        {
            await _dialogs.AlertAsync(new AlertConfig
            {
                Title = "Warning",
                Message = "You can only remove compartments from last added to first added."
            }).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Passes the compartment object itself to EditCompartmentPage. The identity hash logged here
    /// can be compared with the object that comes back through OnAttributesReceivedReversed.
    /// </summary>
    [RelayCommand]
    private async Task EditCompartment(Truck compartment)
    {
        if (compartment != null)
        {
            _logger.Info("RuntimeHelpers.GetHashCode Before nav: " + RuntimeHelpers.GetHashCode(compartment));
            await NavigateAsync(nameof(EditCompartmentPage), compartment);
        }
    }

    #endregion Compartment Commands

    #region Compartment Support
    /// <summary>
    /// Runs only for a truck with compartments. Each compartment found by Id among the data
    /// manager's stored trucks takes that record's AccumulatedWeightKg and LastModifiedDate and is
    /// pointed at TempTruck. The parent's capacity and accumulated weight then become the sums:
    /// capacities 6000 and 6000 with accumulated 3000 and 2000 give 12000 and 5000. It needs
    /// _dataManager, so it must run after OnAttributesReceived.
    /// </summary>
    private void UpdateTotalWeightCapacity()
    {
        try
        {
            if (TempTruck?.Compartments != null && TempTruck.Compartments.Any())
            {
                // Create a dictionary for quick lookups
                var dbTrucksLookup = _dataManager.FarmInfo.Trucks.ToDictionary(t => t.Id, t => t);

                // Iterates a snapshot because setting a compartment property raises
                // Compartment_PropertyChanged, which writes back into the live collection.
                // Enumerating the collection directly would then fail.
                foreach (var truck in TempTruck.Compartments.ToList())
                {
                    // Compartments not yet stored, such as ones just added, keep their current
                    // values.
                    if (dbTrucksLookup.TryGetValue(truck.Id, out var databaseTruck))
                    {

                        truck.AccumulatedWeightKg = databaseTruck.AccumulatedWeightKg;
                        truck.LastModifiedDate = databaseTruck.LastModifiedDate;
                        truck.ParentId = TempTruck.Id;
                    }
                }

                TempTruck.WeightCapacityKg = TempTruck.Compartments.Sum(compartment => compartment.WeightCapacityKg);
                TempTruck.AccumulatedWeightKg = TempTruck.Compartments.Sum(compartment => compartment.AccumulatedWeightKg);
            }

            // nameof(TempTruck.WeightCapacityKg) is just "WeightCapacityKg", so this notification
            // is raised on the view model, not on TempTruck. It is raised even when there are no
            // compartments.
            OnPropertyChanged(nameof(TempTruck.WeightCapacityKg));
        }
        catch (Exception e)
        {
            // Failures are logged at Info level and not rethrown, so a queued main-thread call
            // cannot raise out of here.
            _logger.Info("Error while Updating Compartment total weight:",e);
        }
    }

    /// <summary>
    /// Reads a compartment's position from the number in its name: ")" is removed and the rest is
    /// split on "(". Both "T1(3)" and "T1 (3)" give 2. A null name, a name without "(", or a
    /// non-numeric part gives 0.
    /// </summary>
    private int GetCompartmentIndex(Truck? selectedTruck)
    {
        int index = 0;
        if (selectedTruck?.Name != null)
        {
            var splitLetters = selectedTruck.Name.Replace(")", "").Split("(");
            if (splitLetters.Length > 1
                && int.TryParse(splitLetters[1], out int intValue))
            {
                index = intValue - 1;
            }
        }

        return index;
    }

    /// <summary>
    /// Recomputes the visibility flags from the current count on every add, remove, replace or
    /// clear.
    /// </summary>
    private void Compartments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        _logger.Info("Compartment Changed CollectionChanged");
        // If I have any compartments, hide the individual alarms for the truck.
        ShowOrHideSingleTruckWeightAlarm = !TempTruck.Compartments.Any();
        ShowTotalWeightCapacityForCompartments = TempTruck.Compartments.Any();
    }

    /// <summary>
    /// Writing the same instance back at its index makes ObservableCollection raise a Replace
    /// notification, so views bound to Compartments redraw the changed values. That notification
    /// also runs Compartments_CollectionChanged.
    /// </summary>
    private void Compartment_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {

        _logger.Info("Compartment PropertyChanged");
        if (sender is Truck changedTruck)
        {
            int index = Compartments.IndexOf(changedTruck); // Find the index
            if (index >= 0)
            {
                _logger.Info("Compartment changed Index: " + changedTruck.WeightCapacityKg);
                Compartments[index] = changedTruck; // Trigger collection change event
                _logger.Info("Compartment Changed:" + Compartments[index].WeightCapacityKg);
            }
        }
    }
    #endregion Compartment Support
}
