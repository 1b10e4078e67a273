/*
 * Drives a form that adds a new unload or edits an existing one, working on a separate TempLoad
 * record rather than on the stored load. OnAttributesReceived resolves the data manager, master
 * connection validator and operation queuer for the page data type and builds TempLoad, so it has
 * to run before the page appears or any command runs, since those fields are null until then.
 * Selection pages hand their choice back through OnAttributesReceivedReversed, which patches
 * TempLoad, while prompt commands convert and validate typed values into stored units. Save and
 * Delete never write data directly; they queue a UefOperation and navigate back.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.UnloadOperations.Enums;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.Features.BinOperations.Models;
using Velmezo.SyvofenApp.Maui.Features.CropOperations.Models;
using TormeVan.Maui.Features.TruckOperations.Models;
using TormeVan.Maui.Features.TruckOperations.Enums;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.UefOperations;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class UnloadFormPageViewModel : BasePageViewModel
{
    #region Local Variables
    //Local objects
    [ObservableProperty]
    private IUnitSettings _unitSettings;
    /// <summary>
    /// Original load passed in for editing; Save compares TempLoad against it field by field and
    /// sends it as OriginalEntry, and Delete sends it as the entry to remove.
    /// </summary>
    [ObservableProperty]
    private ILoad _loadToEdit;
    /// <summary>
    /// True for the Edit action and false for Add; it picks the Save branch and decides whether
    /// Delete queues anything.
    /// </summary>
    [ObservableProperty]
    private bool _isLoadEditMode;
    /// <summary>
    /// Working record bound by the form; replacing the reference re-evaluates IsUnloadValid and
    /// SaveCommand, while changes to its own properties are relayed by TempLoad_PropertyChanged.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsUnloadValid))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private ILoad _tempLoad;
    /// <summary>
    /// Chooses which services are resolved, whether Add takes its defaults from the active farm
    /// objects, and is forwarded to every selection page.
    /// </summary>
    private PageDataType _pageDataType;
    /// <summary>
    /// Keeps the queued-changes alert to at most once per view model, even when the page reappears
    /// after returning from a selection page.
    /// </summary>
    private bool _viewOnlyAlertDisplayed;
    #endregion
    #region Dependencies
    //Injected dependencies
    private readonly IActiveFarmObjects _activeFarmObjects;
    private readonly IUserDialogs _userDialogs;
    private ILog _logger;
    private readonly IServiceResolver _serviceResolver;
    private readonly IUnloadNameUpdaterService _unloadNameUpdaterService;
    /// <summary>
    /// Assigned only in OnAttributesReceived, as are the validator and queuer below.
    /// </summary>
    private IDataManager _dataManager;
    private IConnectionValidator _masterConnectionValidator;
    private IPendingOperationQueuer _pendingOperationQueuer;
    #endregion
    #region Computed properties
    /// <summary>
    /// CanExecute source for SaveCommand; every check must pass on TempLoad, and both dates are
    /// converted to UTC before the start/end comparison.
    /// </summary>
    private bool IsUnloadValid => TempLoad is not null
                                 && Verify.UnloadWeight(TempLoad.Weight)
                                 && Verify.CropDensity(TempLoad.CropDensity)
                                 && Verify.CropMoisture(TempLoad.CropMoisture)
                                 && Verify.CropTemperature(TempLoad.CropTemperature)
                                 && Verify.StartEndDate(TempLoad.StartDateTime.ToUniversalTime(), TempLoad.EndDateTime.ToUniversalTime());
    /// <summary>
    /// Reads the validator resolved in OnAttributesReceived, so it must not be evaluated before
    /// attributes arrive.
    /// </summary>
    protected virtual bool IsConnectedAsMaster => _masterConnectionValidator.IsConnectedAsMaster;
    #endregion
    #region Lifecycle
    public UnloadFormPageViewModel(ILogProvider logProvider,
                                    BasePageService basePageService,
                             IUserDialogs userDialogs,
                         IServiceResolver serviceResolver,
                    IUnloadNameUpdaterService unloadNameUpdaterService,
                                   IUnitSettings unitSettings,
                         IActiveFarmObjects activeFarmObjects) : base(basePageService)
    {
        _userDialogs = userDialogs;
        _logger = logProvider.GetLogger<UnloadFormPageViewModel>();
        _serviceResolver = serviceResolver;
        _unloadNameUpdaterService = unloadNameUpdaterService;
        _activeFarmObjects = activeFarmObjects;
        UnitSettings = unitSettings;
    }

    /// <summary>
    /// Sets up the services for the page data type, then builds TempLoad either as a fresh load
    /// with defaults (Add) or from the selected unload (Edit); attributes of any other type only
    /// reach the base call.
    /// </summary>
    protected override Task OnAttributesReceived(object attributes)
    {
        if (attributes is UnloadFormPageViewModelAttributes formAttributes)
        {
            _pageDataType = formAttributes.PageDataType;
            // All three services come from the same page data type, so reads, connection checks
            // and queued operations stay on one data set.
            _dataManager = _serviceResolver.GetDataManager(formAttributes.PageDataType);
            _masterConnectionValidator = _serviceResolver.GetMasterConnectionValidator(formAttributes.PageDataType);
            _pendingOperationQueuer = _serviceResolver.GetPendingOperationQueuer(formAttributes.PageDataType);

            switch (formAttributes.FormPageAction)
            {
                case UnloadFormPageViewModelAction.Add:
                    {
                        IsLoadEditMode = false;

                        // The default truck is looked up for every Add, even when the active truck
                        // will be used, so a farm without it throws KeyNotFoundException before
                        // any load is built.
                        Truck defaultTruck = _dataManager.FarmInfo.Trucks.FirstOrDefault(t => t.Id.Equals(EConstants.DefaultGuid))
                                        ?? throw new KeyNotFoundException("Default Truck not found!");
                        // Use the correct active truck based on PageDataType
                        var currentActiveTruck = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveTruck : defaultTruck;

                        // Refreshes the parent link so ParentTruck is populated when TruckloadId
                        // and the parent fields are read below.
                        if (currentActiveTruck.ParentId is not null)
                            currentActiveTruck.UpdateParentReference(_dataManager.FarmInfo, _logger);

                        // For a non-Current page type the new load gets default-GUID ids, density
                        // 60, moisture 0 and temperature 0, with TruckloadId and parent values
                        // taken from the default truck; the end time is one minute after the start
                        // so the range begins ordered.
                        TempLoad = new Load
                        {
                            Id = Guid.NewGuid(),
                            Weight = 0,
                            // Use the correct active crop based on PageDataType
                            CropId = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveCrop.Id : EConstants.DefaultGuid,
                            // Use the correct active field based on PageDataType
                            FieldId = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveField.Id : EConstants.DefaultGuid,
                            // Use the correct truck reference based on PageDataType
                            TruckId = _pageDataType == PageDataType.Current ? currentActiveTruck.Id : EConstants.DefaultGuid,
                            // Use the correct active bin based on PageDataType
                            BinId = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveBin.Id : EConstants.DefaultGuid,
                            // Use the correct active crop density based on PageDataType
                            CropDensity = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveCrop.Density : 60,
                            // Use the correct active crop moisture based on PageDataType
                            CropMoisture = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveCrop.Moisture : 0,
                            // Use the correct active crop temperature based on PageDataType
                            CropTemperature = _pageDataType == PageDataType.Current ? _activeFarmObjects.ActiveCrop.Temperature : 0,
                            Latitude = 0,
                            Longitude = 0,
                            StartDateTime = DateTime.Now.ToUniversalTime(),
                            EndDateTime = DateTime.Now.AddMinutes(1).ToUniversalTime(),
                            CalibrationFactor = 0,
                            TruckloadId = currentActiveTruck.TruckloadId,
                            ParentTruckloadId = currentActiveTruck.ParentTruck?.TruckloadId,
                            ParentTruckId = currentActiveTruck.ParentTruck?.Id,
                            ParentTruckName = currentActiveTruck.ParentTruck?.Name
                        };

                        // Passes the new load, wrapped in a one-element collection, to the name
                        // updater together with the farm info.
                        _unloadNameUpdaterService.AddNamesToUnloads([TempLoad], _dataManager.FarmInfo);
                        break;
                    }
                case UnloadFormPageViewModelAction.Edit:
                    {
                        IsLoadEditMode = true;
                        LoadToEdit = formAttributes.SelectedUnload;
                        // Edits go to TempLoad while LoadToEdit keeps the values Save compares
                        // against and sends as OriginalEntry.
                        TempLoad = LoadToEdit.ShallowCopy();
                        _unloadNameUpdaterService.AddNamesToUnloads([TempLoad], _dataManager.FarmInfo);
                        break;
                    }
            }
        }
        return base.OnAttributesReceived(attributes);
    }

    /// <summary>
    /// Receives the value picked on a selection page and writes it into TempLoad; unmatched
    /// attribute types change nothing.
    /// </summary>
    protected override Task OnAttributesReceivedReversed(object attributes)
    {
        switch (attributes)
        {
            // Picking a crop overwrites any density, moisture or temperature typed earlier with
            // the crop's own values, and the toast tells the user so.
            case Crop crop:
                TempLoad.CropId = crop.Id;
                TempLoad.CropName = crop.Name;
                TempLoad.CropDensity = crop.Density;
                TempLoad.CropMoisture = crop.Moisture;
                TempLoad.CropTemperature = crop.Temperature;
                _userDialogs.Toast(new ToastConfig(ResourceStrings.CropPropertiesUpdated)
                {
                    BackgroundColor = EColors.Crop,
                    MessageTextColor = EColors.Black
                });
                break;
            case Field field:
                TempLoad.FieldId = field.Id;
                TempLoad.FieldName = field.Name;
                break;
            case Bin bin:
                TempLoad.BinId = bin.Id;
                TempLoad.BinName = bin.Name;
                break;
            // Truck selections arrive as a four-value tuple; for a non-hitch truck the compartment
            // and parent truck id and name are cleared.
            case (Guid truckId, Guid truckloadId, string truckName, bool isHitch):
                TempLoad.TruckId = truckId;
                TempLoad.TruckloadId = truckloadId;
                TempLoad.TruckName = truckName;

                // if it is not a hitch clear any parent truck info
                if (!isHitch)
                {
                    TempLoad.CompartmentName = null;
                    TempLoad.ParentTruckId = null;
                    TempLoad.ParentTruckName = null;
                }

                break;
        }
        return base.OnAttributesReceivedReversed(attributes);
    }

    ///<inheritdoc/>
    public override async Task OnAppearingAsync()
    {
        // Subscribed on every appearance and removed in OnDisappearing, so each visit holds one
        // handler on the current TempLoad.
        TempLoad.PropertyChanged += TempLoad_PropertyChanged;

        // alert if not currently connected to GPS master
        if (!IsConnectedAsMaster && !_viewOnlyAlertDisplayed)
        {
            // The flag is set before awaiting the alert so the message is not queued a second time
            // while the first is still open.
            _viewOnlyAlertDisplayed = true;
            await _userDialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.ChangesWillBeQueued,
                Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
            });
        }
    }

    ///<inheritdoc/>
    public override Task OnDisappearingAsync()
    {
        TempLoad.PropertyChanged -= TempLoad_PropertyChanged;

        // Unsubscribing before the base call keeps TempLoad from raising into this view model
        // while the page is hidden.
        return base.OnDisappearingAsync();
    }
    #endregion
    #region Relay commands
    /// <summary>
    /// Enabled only while IsUnloadValid holds; the timestamp below is set in both branches.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsUnloadValid))]
    private async Task Save()
    {
        // LastModifiedDate is not among the compared fields, so a new timestamp alone never causes
        // an edit to be queued.
        TempLoad.LastModifiedDate = DateTime.UtcNow;
        if (IsLoadEditMode)
        {
            // checks if any of the fields were changed before generating the UEF operation
            if (Math.Abs(LoadToEdit.Weight - TempLoad.Weight) > 0
               || Math.Abs(LoadToEdit.CropDensity - TempLoad.CropDensity) > 0
               || Math.Abs(LoadToEdit.CropMoisture - TempLoad.CropMoisture) > 0
               || Math.Abs(LoadToEdit.CropTemperature - TempLoad.CropTemperature) > 0
               || LoadToEdit.StartDateTime != TempLoad.StartDateTime
               || LoadToEdit.EndDateTime != TempLoad.EndDateTime
               || LoadToEdit.CropId != TempLoad.CropId
               || LoadToEdit.FieldId != TempLoad.FieldId
               || LoadToEdit.TruckId != TempLoad.TruckId
               || LoadToEdit.TruckloadId != TempLoad.TruckloadId
               || LoadToEdit.BinId != TempLoad.BinId
               || LoadToEdit.ParentTruckId != TempLoad.ParentTruckId)
            {
                // Queued only if one of the listed fields differs; for example weights 1000 and
                // 1000 give a difference of 0, and if nothing else changed no operation is queued
                // but the page still navigates back. Name fields are not compared.
                await _pendingOperationQueuer.QueueOperation(new UefOperation
                {
                    Id = Guid.NewGuid(),
                    Action = SimpleAction.Edit,
                    ApplyToFarmObjectFlags = UefOperation.NoFlags,
                    OriginalEntry = (Load)LoadToEdit,
                    NewEntry = (Load)TempLoad
                });
            }

            await NavigateBackAsync();
        }
        else
        {
            // Add always queues an operation; it is also handed to the previous page through
            // NavigateBackAsync.
            var op = new UefOperation
            {
                Id = Guid.NewGuid(),
                Action = SimpleAction.Add,
                ApplyToFarmObjectFlags = UefOperation.NoFlags,
                NewEntry = (Load)TempLoad
            };
            await _pendingOperationQueuer.QueueOperation(op);

            await NavigateBackAsync(op);
        }
    }

    [RelayCommand]
    private async Task Delete()
    {
        // In add mode the load was never queued, so confirming only leaves the page; declining
        // keeps the form open.
        if (await _userDialogs.ConfirmAsync("Are you sure you want to delete the unload?", "Delete Unload", "Delete Unload", "Cancel"))
        {
            if (IsLoadEditMode)
            {
                await _pendingOperationQueuer.QueueOperation(new UefOperation
                {
                    Id = Guid.NewGuid(),
                    Action = SimpleAction.Delete,
                    ApplyToFarmObjectFlags = UefOperation.NoFlags,
                    OriginalEntry = (Load)LoadToEdit
                });
            }
            await NavigateBackAsync();
        }
    }

    [RelayCommand]
    private async Task Cancel() => await NavigateBackAsync();

    [RelayCommand]
    private async Task SelectCrop() => await NavigateAsync("SelectCropPage",
        new SelectCropPageViewModelAttributes(_pageDataType, false));

    [RelayCommand]
    private async Task SelectField() => await NavigateAsync("SelectFieldPage",
        new SelectFieldPageViewModelAttributes(_pageDataType, false, _dataManager.FarmInfo.Fields.FirstOrDefault(f => f.Id == TempLoad.FieldId)));

    [RelayCommand]
    private async Task SelectTruck() => await NavigateAsync("SelectTruckPage",
        new SelectTruckPageViewModelAttributes(SelectTruckPageViewModelAction.SelectTruckAndTruckload, _pageDataType, false, TempLoad.ShallowCopy()));

    [RelayCommand]
    private async Task SelectBin() => await NavigateAsync("SelectBinPage", 
        new SelectBinPageViewModelAttributes(_pageDataType, FarmInfoActionPermission.Denied, TransferSelection.None));

    [RelayCommand]
    private async Task EnterUnloadWeight()
    {
        // Stays 0 when the text does not parse, so non-numeric input is validated as a weight of
        // 0.
        double kgValue = 0;

        // Three decimals for kg or cubic metres, whole numbers otherwise; for example 1234.56
        // displays as "1,234.560" or "1,235".
        string format = UnitSettings is not null && ((UnitSettings.UnitType == UnitType.Weight && UnitSettings.WeightUnit == WeightUnit.kg) || 
                                (UnitSettings.UnitType == UnitType.Volume && UnitSettings.VolumeUnit == VolumeUnit.m3))
                                ? "{0:#,##0.000}" : "{0:#,##0}";
        var inputType = UnitSettings is not null && ((UnitSettings.UnitType == UnitType.Weight && UnitSettings.WeightUnit == WeightUnit.kg) || 
                                (UnitSettings.UnitType == UnitType.Volume && UnitSettings.VolumeUnit == VolumeUnit.m3))
                                ? InputType.DecimalNumber : InputType.Number;

        // Pre-fills blank when the current weight is 0, otherwise shows weight or volume in the
        // selected unit depending on UnitType.
        var result = await _userDialogs.PromptAsync(new PromptConfig
        {
            OkText = ResourceStrings.Save,
            CancelText = ResourceStrings.Cancel,
            IsCancellable = true,
            InputType = inputType,
            Title = $"{ResourceStrings.EnterUnloadWeight} ({UnitSettings.CurrentProductUnitString})",
            Text = TempLoad.WeightInSelectedUnits == 0 ? string.Empty : 
                    string.Format(format, (UnitSettings.UnitType == UnitType.Weight ? TempLoad.WeightInSelectedUnits : TempLoad.VolumeInSelectedUnits))
        });
        if (result.Ok)
        {
            if (double.TryParse(result.Text, out double newSelectedUnitValue))
            {
                switch (UnitSettings.UnitType)
                {
                    case UnitType.Weight:
                        // Converts the typed value from the selected weight unit into kilograms,
                        // the unit stored in Weight.
                        kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(newSelectedUnitValue, UnitSettings.WeightUnit);
                        break;
                    case UnitType.Volume:
                        // Volume is turned into kilograms using TempLoad's current crop density,
                        // so changing density later does not recompute an entered weight.
                        kgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(newSelectedUnitValue, TempLoad.CropDensity, UnitSettings.VolumeUnit);
                        break;
                }
            }

            if (Verify.UnloadWeight(kgValue))
            {
                // Stored as whole kilograms; 1234.6 kg becomes 1235.
                TempLoad.Weight = Math.Round(kgValue);
            }
            else
            {
                await _userDialogs.AlertAsync(ResourceStrings.InvalidUnloadWeight);
            }
        }


    }

    [RelayCommand]
    private async Task ChangeDensity()
    {
        // A text that does not parse leaves density 0, which is still converted and validated; the
        // value is converted to pounds per bushel before checking.
        var result = await _userDialogs.PromptAsync($"{ResourceStrings.EnterCropDensity} ({UnitSettings.DensityUnit.ToString(true)})", null, null, null, "", InputType.DecimalNumber);
        if (result.Ok)
        {
            double.TryParse(result.Text, out double density);
            density = UnitManager.ConvertSelectedDensityUnitToPoundsPerBushel(density);
            if (Verify.CropDensity(density))
            {
                //Limit the density to 1 decimal when a pound unit is selected, 3 when a kg unit is
                TempLoad.CropDensity = ControllerValueFormatter.LimitDensityDecimals(density);
            }
            else
            {
                // Shows the allowed range converted into the user's selected density unit.
                await _userDialogs.AlertAsync(string.Format(ResourceStrings.InvalidCropDensity,
                    UnitManager.ConvertToSelectedDensity(EConstants.CROP_MIN_DENSITY),
                    UnitManager.ConvertToSelectedDensity(EConstants.CROP_MAX_DENSITY),
                    UnitSettings.DensityUnit.ToString(true)));
            }
        }
    }

    [RelayCommand]
    private async Task ChangeMoisture()
    {
        var result = await _userDialogs.PromptAsync($"{ResourceStrings.EnterCropMoisture} (%)", null, null, null, "", InputType.DecimalNumber);
        if (result.Ok)
        {
            // A text that does not parse leaves moisture 0, which is then validated.
            double.TryParse(result.Text, out double moisture);

            if (Verify.CropMoisture(moisture))
            {
                //Limit the moisture to 1 decimals
                TempLoad.CropMoisture = ControllerValueFormatter.LimitMoistureDecimals(moisture);
            }
            else
            {
                await _userDialogs.AlertAsync($"{ResourceStrings.InvalidCropMoisture} ({moisture} %)");
            }
        }
    }

    [RelayCommand]
    private async Task ChangeTemperature()
    {
        var result = await _userDialogs.PromptAsync($"{ResourceStrings.EnterCropTemperature} (°{UnitSettings.TemperatureUnit})", null, null, null, "", InputType.DecimalNumber);
        if (result.Ok)
        {
            double.TryParse(result.Text, out double temperature);
            double unformattedTemperature = temperature;
            // Example: 86 °F becomes (86 − 32) × 5 / 9 = 30 °C before validation.
            if (UnitSettings.TemperatureUnit == TemperatureUnit.F)
            {
                // Stored in Celsius, as the crop form stores it.
                temperature = (temperature - 32) * 5 / 9;
            }

            if (Verify.CropTemperature(temperature))
            {
                //Limit the temp to 1 decimal
                TempLoad.CropTemperature = ControllerValueFormatter.LimitTemperatureDecimals(temperature);
            }
            else
            {
                // Reports the value as typed, before any Fahrenheit conversion.
                await _userDialogs.AlertAsync($"{ResourceStrings.InvalidCropTemperature} ({unformattedTemperature} °{UnitSettings.TemperatureUnit})");
            }
        }
    }

    [RelayCommand]
    private async Task SelectStartDateTime()
    {
        // Start is stored in UTC but shown to the user in local time.
        var localStart = TempLoad.StartDateTime.ToLocalTime();

        // Both pickers are always shown in turn; cancelling either one leaves StartDateTime
        // unchanged.
        var dateResult = await _userDialogs.DatePromptAsync(new DatePromptConfig
        {
            iOSPickerStyle = Acr.UserDialogs.iOSPickerStyle.Compact,
            Title = ResourceStrings.SelectStartDate,
            SelectedDate = localStart.Date
        });

        var timeResult = await _userDialogs.TimePromptAsync(new TimePromptConfig
        {
            iOSPickerStyle = Acr.UserDialogs.iOSPickerStyle.Compact,
            Title = ResourceStrings.SelectStartTime,
            SelectedTime = localStart.TimeOfDay
        });

        //if both results are ok then update the length start time
        if (dateResult.Ok && timeResult.Ok)
        {
            // Joins the picked calendar date with the picked time of day into one local moment.
            var mergeResult = dateResult.SelectedDate.Date + timeResult.SelectedTime;

            // Converted back to UTC to match how the load stores its dates.
            TempLoad.StartDateTime = mergeResult.ToUniversalTime();

            // Only warns; an out-of-order range is still stored, and Save stays disabled through
            // IsUnloadValid.
            await CheckStartAndEndDateValid();
        }
    }

    [RelayCommand]
    private async Task SelectEndDateTime()
    {
        // End is stored in UTC but shown to the user in local time.
        var localEnd = TempLoad.EndDateTime.ToLocalTime();

        // Both pickers are always shown in turn; cancelling either one leaves EndDateTime
        // unchanged.
        var dateResult = await _userDialogs.DatePromptAsync(new DatePromptConfig
        {
            iOSPickerStyle = Acr.UserDialogs.iOSPickerStyle.Compact,
            Title = ResourceStrings.SelectEndDate,
            SelectedDate = localEnd.Date
        });

        var timeResult = await _userDialogs.TimePromptAsync(new TimePromptConfig
        {
            iOSPickerStyle = Acr.UserDialogs.iOSPickerStyle.Compact,
            Title = ResourceStrings.SelectEndTime,
            SelectedTime = localEnd.TimeOfDay
        });

        //if both results are ok then update the length end time
        if (dateResult.Ok && timeResult.Ok)
        {
            // Joins the picked calendar date with the picked time of day into one local moment.
            var mergeResult = dateResult.SelectedDate.Date + timeResult.SelectedTime;

            // Converted back to UTC to match how the load stores its dates.
            TempLoad.EndDateTime = mergeResult.ToUniversalTime();

            // Only warns; an out-of-order range is still stored, and Save stays disabled through
            // IsUnloadValid.
            await CheckStartAndEndDateValid();
        }

    }
    #endregion
    #region Event handlers
    /// <summary>
    /// A change to any TempLoad property is re-raised as a change of TempLoad itself, so bindings
    /// on its nested values refresh and Save's CanExecute is checked again.
    /// </summary>
    private void TempLoad_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(TempLoad));
        SaveCommand.NotifyCanExecuteChanged();
    }
    #endregion
    #region Helpers
    /// <summary>
    /// Same rule as the date part of IsUnloadValid, used here to tell the user right after picking
    /// a date.
    /// </summary>
    private async Task CheckStartAndEndDateValid()
    {
        DateTime startDt = TempLoad.StartDateTime.ToUniversalTime();
        DateTime endDt = TempLoad.EndDateTime.ToUniversalTime();

        if (!Verify.StartEndDate(startDt, endDt))
        {
            await _userDialogs.AlertAsync(ResourceStrings.EndDateAfterStartDateWarning);
        }
    }
    #endregion
}
