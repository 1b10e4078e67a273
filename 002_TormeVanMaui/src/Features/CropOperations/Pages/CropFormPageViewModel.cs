/*
 * Backs a form page that creates or edits a crop and the moisture offset linked to it for the cart
 * in SelectedCartGuid. OnAttributesReceived picks add or edit mode, resolves the operation queuer,
 * and fills the working objects TempCrop and TempOffset. The Enter* commands prompt for one value
 * each, parse and range-check it, and write it into those objects. OnAppearingAsync hooks their
 * change events so Save re-evaluates IsCropValid. Save then turns the differences into
 * FarmOperation entries, queues them and navigates back. Delete queues a removal instead, except
 * for the active crop.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.CropOperations.Enums;
using System.Collections;
using TormeVan.Common.Enums;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TormeVan.Common;
using TormeVan.Core.Master;
using TormeVan.Common.SavedProperties;
using TormeVan.Maui.Utils.Mvvm;
using Common.Logging;
using Common.Tools;
using Velmezo.SyvofenApp.Maui.Features.CropOperations.Models;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Maui.Features.CropOperations.Pages
{
    public partial class CropFormPageViewModel(BasePageService basePageService, IServiceResolver serviceResolver, IUserDialogs dialogs,
        IActiveFarmObjects activeFarmObjects, IUnitSettings unitSettings, IMasterDataManager masterDataManager, IVelmezoSavedProperties velmezoSavedProperties, ILogProvider logProvider)
        : BasePageViewModel(basePageService)
    {
        /// <summary>
        /// Marks the crop whose Id equals EConstants.DefaultGuid. Renaming and density entry are
        /// both disabled for it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NotIsPredefinedOrIsDefault))]
        [NotifyPropertyChangedFor(nameof(NotIsDefault))]
        [NotifyCanExecuteChangedFor(nameof(EnterCropNameCommand))]
        [NotifyCanExecuteChangedFor(nameof(EnterCropTestWeightCommand))]
        private bool _isDefault;

        /// <summary>
        /// True for crops found in PredefinedFarmObjects.PredefinedCropList, and also for the
        /// default crop. Predefined crops can still change density, but not their name.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NotIsPredefinedOrIsDefault))]
        [NotifyCanExecuteChangedFor(nameof(EnterCropNameCommand))]
        private bool _isPredefined;

        [ObservableProperty] private bool _isCropEditMode;
        [ObservableProperty] private Crop _tempCrop;
        [ObservableProperty] private MoistureOffset _tempOffset;

        /// <summary>
        /// Exposes TempCrop.MoistureId for binding and reads 0 while TempCrop is null. Replacing
        /// TempCrop raises no change for this property, so edit mode raises it by hand once the
        /// copy is in place.
        /// </summary>
        public MoistureId SelectedMoistureId
        {
            get => TempCrop?.MoistureId ?? 0;
            set
            {
                // Writes with no crop loaded are dropped.
                if (TempCrop is null)
                {
                    return;
                }

                // An unchanged value returns early, so no change notification fires.
                if (TempCrop.MoistureId == value)
                {
                    return;
                }

                TempCrop.MoistureId = value;
                OnPropertyChanged(nameof(SelectedMoistureId));
            }
        }

        /// <summary>
        /// The crop as it came in for editing. Save compares TempCrop against it field by field to
        /// decide whether an update is needed.
        /// </summary>
        private Crop _cropToEdit;
        /// <summary>
        /// The offset found or created for the edited crop and the selected cart. Save compares
        /// TempOffset against it.
        /// </summary>
        private MoistureOffset _offsetToEdit;

        private readonly IUnitSettings _unitSettings = unitSettings;
        private IVelmezoSavedProperties _velmezoSavedProperties = velmezoSavedProperties;

        private readonly ILog _logger = logProvider.GetLogger<CropFormPageViewModel>();

        /// <summary>
        /// Set per page data type in OnAttributesReceived. Save and Delete both queue through it,
        /// so those attributes must arrive first.
        /// </summary>
        private IPendingOperationQueuer _pendingOperationQueuer;
        private readonly IServiceResolver _serviceResolver = serviceResolver;
        private readonly IUserDialogs _dialogs = dialogs;
        private readonly IActiveFarmObjects _activeFarmObjects = activeFarmObjects;
        /// <summary>
        /// Collects the operations that Save builds before they are queued as one batch. The first
        /// entry is also handed back on navigation.
        /// </summary>
        private readonly List<FarmOperation> _farmOperations = [];
        private IMasterDataManager _masterDataManager = masterDataManager;

        private bool NotIsDefault => !IsDefault;

        public bool NotIsPredefinedOrIsDefault => !IsPredefined && !IsDefault;

        /// <summary>
        /// The MoistureId enum names as strings, for a picker to list.
        /// </summary>
        public IEnumerable MoistureIds { get; } = Enum.GetNames(typeof(MoistureId)).ToList();

        /// <summary>
        /// Compares Ids only, so a copy of the active crop counts as active.
        /// </summary>
        private bool IsActiveCrop => _activeFarmObjects.ActiveCrop?.Id == TempCrop?.Id;

        /// <summary>
        /// Serves as the CanExecute of SaveCommand. It is false while TempCrop is null, and
        /// otherwise requires the name and each of the three numeric fields to pass its Verify
        /// range check.
        /// </summary>
        private bool IsCropValid =>
            TempCrop is not null && Verify.Name(TempCrop.Name)
                                 && Verify.CropDensity(TempCrop.Density)
                                 && Verify.CropMoisture(TempCrop.Moisture)
                                 && Verify.CropTemperature(TempCrop.Temperature);

        protected override Task OnAttributesReceived(object attributes)
        {
            // Any other attribute object leaves the page unset, which means TempCrop stays null
            // and Save stays disabled.
            if (attributes is not CropFormPageViewModelAttributes viewModelAttributes)
            {
                return Task.CompletedTask;
            }

            _pendingOperationQueuer = _serviceResolver.GetPendingOperationQueuer(viewModelAttributes.PageDataType);

            switch (viewModelAttributes.Action)
            {
                // Add mode starts from fixed defaults: density 60, zero moisture, temperature and
                // MoistureId, plus a zero offset for the selected cart.
                case CropFormPageAction.Add:
                    IsCropEditMode = false;
                    TempCrop = new Crop
                    {
                        Density = 60,
                        Moisture = 0,
                        Temperature = 0,
                        MoistureId = 0
                    };

                    TempOffset = new MoistureOffset
                    {
                        CartGuid = _velmezoSavedProperties.SelectedCartGuid,
                        Offset = 0
                    };
                    break;
                case CropFormPageAction.Edit:
                    IsCropEditMode = true;
                    _cropToEdit = viewModelAttributes.CropToEdit;
                    // A crop is the default one when its Id equals EConstants.DefaultGuid.
                    IsDefault = _cropToEdit.Id.Equals(EConstants.DefaultGuid);
                    // IsDefault is ORed in, so the default crop is also treated as predefined.
                    IsPredefined = PredefinedFarmObjects.PredefinedCropList.Exists(c => c.Id.Equals(_cropToEdit.Id)) || IsDefault;
                    // Edits go to the object that ShallowCopy returns, while _cropToEdit keeps the
                    // incoming values that Save compares against.
                    TempCrop = _cropToEdit.ShallowCopy();
                    // Looks up the stored offset for this crop and cart, or builds a zero offset
                    // that is not added to FarmInfo.Offsets.
                    _offsetToEdit = GetOffsetOrDefault(_masterDataManager.FarmInfo.Offsets, TempCrop.Id, _velmezoSavedProperties.SelectedCartGuid);
                    TempOffset = _offsetToEdit.ShallowCopy();
                    OnPropertyChanged(nameof(SelectedMoistureId));
                    break;
            }

            // The generated setters only notify when IsDefault or IsPredefined actually change
            // value, so the rename button is refreshed explicitly here for every mode.
            EnterCropNameCommand.NotifyCanExecuteChanged();

            return Task.CompletedTask;
        }

        /// <summary>
        /// TempCrop and TempOffset must already be set by OnAttributesReceived. Their change events
        /// re-evaluate Save's CanExecute while the user types.
        /// </summary>
        public override Task OnAppearingAsync()
        {
            TempCrop.PropertyChanged += TempCrop_PropertyChanged;
            TempOffset.PropertyChanged += TempOffset_PropertyChanged;

            return base.OnAppearingAsync();
        }

        /// <summary>
        /// Detaches from the same two objects that OnAppearingAsync hooked.
        /// </summary>
        public override Task OnDisappearingAsync()
        {
            TempCrop.PropertyChanged -= TempCrop_PropertyChanged;
            TempOffset.PropertyChanged -= TempOffset_PropertyChanged;

            return base.OnDisappearingAsync();
        }

        [RelayCommand(CanExecute = nameof(IsCropValid))]
        private async Task Save()
        {
            if (IsCropEditMode)
            {
                // An update is queued only when one of the five compared crop fields differs. A
                // crop that was opened and left untouched adds nothing to the list.
                if (_cropToEdit.Name != TempCrop.Name || _cropToEdit.Moisture != TempCrop.Moisture || _cropToEdit.Temperature != TempCrop.Temperature || _cropToEdit.Density != TempCrop.Density || _cropToEdit.MoistureId != TempCrop.MoistureId)
                {
                    TempCrop.LastModifiedDate = DateTime.UtcNow;
                    _farmOperations.Add(new FarmOperation(FarmOperationType.Update, TempCrop));
                }

                // Here the offset is compared on value, cart and crop. For example, if only Offset
                // changed from 0 to 1.5, the batch holds a single update for TempOffset.
                if (_offsetToEdit.Offset != TempOffset.Offset || _offsetToEdit.CartGuid != TempOffset.CartGuid || _offsetToEdit.CropId != TempOffset.CropId)
                {
                    TempOffset.LastModifiedDate = DateTime.UtcNow;
                    _farmOperations.Add(new FarmOperation(FarmOperationType.Update, TempOffset));
                }
            }
            else
            {
                // One new Guid is shared by the crop and its offset, which is what links the
                // offset to the crop it belongs to.
                var newCropGuid = Guid.NewGuid();

                // A new Crop is built from TempCrop's fields instead of queuing TempCrop itself.
                _farmOperations.Add(new FarmOperation(FarmOperationType.Add, new Crop
                {
                    Id = newCropGuid,
                    Name = TempCrop.Name,
                    Moisture = TempCrop.Moisture,
                    Temperature = TempCrop.Temperature,
                    Density = TempCrop.Density,
                    MoistureId = TempCrop.MoistureId,
                    LastModifiedDate = DateTime.UtcNow
                }));

                _farmOperations.Add(new FarmOperation(FarmOperationType.Add, new MoistureOffset
                {
                    CropId = newCropGuid,
                    CartGuid = _velmezoSavedProperties.SelectedCartGuid,
                    Offset = TempOffset.Offset,
                    LastModifiedDate = DateTime.UtcNow
                })); 
            }

            // Queuing is skipped when nothing changed. In add mode the list always holds two
            // entries.
            if (_farmOperations.Count != 0)
            {
                await _pendingOperationQueuer.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());
            }

            // The first queued operation goes back to the previous page. It is null when an edit
            // changed nothing.
            await NavigateBackAsync(_farmOperations.FirstOrDefault());
        }

        [RelayCommand]
        private async Task Delete()
        {
            // Deleting the crop that is currently active is refused with an alert, and nothing is
            // queued.
            if (IsCropEditMode && IsActiveCrop)
            {
                await _dialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.CannotDeleteActiveCrop,
                    Message = ResourceStrings.CannotDeleteActiveCropMessage
                });
            }
            else
            {
                var result = await _dialogs.ConfirmAsync(new ConfirmConfig
                {
                    Title = "Delete Crop",
                    Message = "Are you sure you want to delete the crop?",
                    OkText = "Delete Crop",
                    CancelText = "Cancel"
                });

                if (result)
                {
                    // In add mode nothing exists yet to remove, so a confirmed delete only leaves
                    // the page.
                    if (IsCropEditMode)
                    {
                        await _pendingOperationQueuer.QueueOperation(new FarmOperation(FarmOperationType.Remove, _cropToEdit));
                    }
                    await NavigateBackAsync();
                }
            }
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await NavigateBackAsync();
        }

        /// <summary>
        /// Disabled for predefined and default crops, which keep their names.
        /// </summary>
        [RelayCommand(CanExecute = nameof(NotIsPredefinedOrIsDefault))]
        private async Task EnterCropName()
        {
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = "Enter New Crop Name",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.Name,
                MaxLength = 31,
                Text = TempCrop.Name
            });

            // A cancelled prompt leaves the name unchanged. A name that fails Verify.Name is
            // rejected with an alert.
            if (result.Ok)
            {
                if (Verify.Name(result.Text))
                {
                    TempCrop.Name = result.Text;
                }
                else
                {
                    await _dialogs.AlertAsync("Crop name cannot be empty");
                }
            }
        }

        /// <summary>
        /// Disabled only for the default crop.
        /// </summary>
        [RelayCommand(CanExecute = nameof(NotIsDefault))]
        private async Task EnterCropTestWeight()
        {
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = "Enter New Crop Density (" + EnumHelper.ToString(_unitSettings.DensityUnit, true) + ")",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.DecimalNumber
            });

            if (result.Ok)
            {
                // Text that does not parse and a density outside the range get the same alert,
                // which shows the range in the user's selected unit.
                if (double.TryParse(result.Text, out var density))
                {
                    // The value is entered in the selected density unit but checked and stored in
                    // pounds per bushel.
                    density = UnitManager.ConvertSelectedDensityUnitToPoundsPerBushel(density);

                    if (Verify.CropDensity(density))
                    {
                        // Stored after passing through LimitDensityDecimals.
                        TempCrop.Density = ControllerValueFormatter.LimitDensityDecimals(density);
                    }
                    else
                    {
                        // EConstants.CROP_MIN_DENSITY and EConstants.CROP_MAX_DENSITY are
                        // converted back to the selected unit so the message matches what the user
                        // typed.
                        await _dialogs.AlertAsync(string.Format(ResourceStrings.InvalidCropDensity,
                            UnitManager.ConvertToSelectedDensity(EConstants.CROP_MIN_DENSITY),
                            UnitManager.ConvertToSelectedDensity(EConstants.CROP_MAX_DENSITY),
                            EnumHelper.ToString(UnitSettings.Current.DensityUnit, true)));
                    }
                }
                else
                {
                    await _dialogs.AlertAsync(string.Format(ResourceStrings.InvalidCropDensity,
                        UnitManager.ConvertToSelectedDensity(EConstants.CROP_MIN_DENSITY),
                        UnitManager.ConvertToSelectedDensity(EConstants.CROP_MAX_DENSITY),
                        EnumHelper.ToString(UnitSettings.Current.DensityUnit, true)));
                }
            }
        }

        [RelayCommand]
        private async Task EnterCropMoisture()
        {
            double value = 0;
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = "Enter New Crop Moisture (%)",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.DecimalNumber
            });

            if (result.Ok)
            {
                // A parse failure and an out-of-range value share one alert. Only accepted values
                // reach TempCrop, after LimitMoistureDecimals.
                if (double.TryParse(result.Text, out value) && Verify.CropMoisture(value))
                {
                    TempCrop.Moisture = ControllerValueFormatter.LimitMoistureDecimals(value);
                }
                else
                {
                    await _dialogs.AlertAsync("Invalid Crop Moisture");
                }
            }
        }

        [RelayCommand]
        private async Task EnterMoistureOffset()
        {
            double value = 0;
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = "Enter New Crop Moisture Offset(%)",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.DecimalNumber
            });

            if (result.Ok)
            {

                // The offset goes to TempOffset, so Save sees it as an offset change rather than a
                // crop change.
                if (double.TryParse(result.Text, out value) && Verify.Offset(value))
                {
                    TempOffset.Offset = ControllerValueFormatter.LimitMoistureOffsetDecimals(value);
                }
                else
                {
                    await _dialogs.AlertAsync("Invalid Moisture Offset");
                }
            }
        }

        [RelayCommand]
        private async Task EnterCropTemperature()
        {
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = $"{ResourceStrings.EnterCropTemperature} (°{_unitSettings.TemperatureUnit})",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.DecimalNumber
            });

            if (result.Ok)
            {
                // If the text does not parse, temp stays 0 and goes through conversion and the
                // range check like any other entry.
                double.TryParse(result.Text, out var temp);
                // The raw entry is kept so the error message can show what the user typed, in the
                // user's own unit.
                var tempBeforeConversion = temp;

                if (_unitSettings.TemperatureUnit == TemperatureUnit.F)
                {
                    // Fahrenheit input is converted to Celsius before the check. For example, 50
                    // °F gives (50 − 32) × 5 / 9 = 10 °C, and an unparsed 0 °F gives about −17.8
                    // °C.
                    temp = (temp - 32) * 5 / 9;
                }

                // The stored temperature is therefore always in Celsius, after
                // LimitTemperatureDecimals.
                if (Verify.CropTemperature(temp))
                {
                    TempCrop.Temperature = ControllerValueFormatter.LimitTemperatureDecimals(temp);
                }
                else
                {
                    await _dialogs.AlertAsync($"{ResourceStrings.InvalidCropTemperature} ({tempBeforeConversion} °{_unitSettings.TemperatureUnit})");
                }
            }
        }

        /// <summary>
        /// Any edit to TempCrop re-evaluates IsCropValid for the Save button.
        /// </summary>
        private void TempCrop_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void SelectTemperatureUnit()
        {
            List<ActionSheetOption> unitOptions = [];
            _logger.Info("Temperature unit selected:" + typeof(TemperatureUnit)?.ToString());

            // The foreach variable is fresh on each pass, so every option's lambda sets its own
            // unit.
            foreach (TemperatureUnit capturedUnit in Enum.GetValues(typeof(TemperatureUnit)))
            {
                unitOptions.Add(new ActionSheetOption(GetActionSheetString(capturedUnit), () =>
                {
                    _unitSettings.SetActiveTemperatureUnit(capturedUnit);
                    // Raising the change for TempCrop makes bindings that read from it update
                    // after the unit switch.
                    OnPropertyChanged(nameof(TempCrop));
                }));
            }

            // The action sheet is shown from the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _dialogs.ActionSheet(new ActionSheetConfig { Title = ResourceStrings.SelectTemperatureUnit, Options = unitOptions, Cancel = new ActionSheetOption(ResourceStrings.Cancel) });
            });
        }

        /// <summary>
        /// Builds the label for one unit option. Most unit enums render as their short form
        /// followed by the friendly name, SpeedUnit renders as its short form alone, and
        /// ProductValueResolution renders as its integer value. Enum types with no case here
        /// produce an empty string.
        /// </summary>
        public string GetActionSheetString(Enum setting)
        {
            try
            {
                // An undefined value makes ValidateEnum reset the matching setting and throw,
                // which lands in the catch below.
                ValidateEnum(setting);

                switch (setting)
                {
                    case UnitType type:
                        return _unitSettings.GetFriendlyString(type);
                    case DisplayType type:
                        return _unitSettings.GetFriendlyString(type);
                    case ProductFilterStrength type:
                        return _unitSettings.GetFriendlyString(type);
                    case ProductValueResolution resolution:
                        return $"{(int)resolution}";
                    case WeightUnit type:
                        return EnumHelper.ToString(type, true) + " - " + _unitSettings.GetFriendlyString(type);
                    case VolumeUnit type:
                        return EnumHelper.ToString(type, true) + " - " + _unitSettings.GetFriendlyString(type);
                    case DensityUnit type:
                        return EnumHelper.ToString(type, true) + " - " + _unitSettings.GetFriendlyString(type);
                    case AreaUnit type:
                        return EnumHelper.ToString(type, true) + " - " + _unitSettings.GetFriendlyString(type);
                    case TemperatureUnit type:
                        return EnumHelper.ToString(type, true) + " - " + _unitSettings.GetFriendlyString(type);
                    case SpeedUnit type:
                        return EnumHelper.ToString(type, true) ?? "";
                    default:
                        return string.Empty;
                }
            }
            catch (InvalidEnumArgumentException e)
            {
                string message = e.Message;
                // The alert appears only when DeviceConnection.ConnectionStatus is true. The
                // option label is empty in either case.
                if (DeviceConnection.ConnectionStatus)
                {
                    _dialogs.Alert(message + " " + ResourceStrings.SetToDefault);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// For each enum type it knows, an undefined value resets that active setting to a fixed
        /// default, such as kg or Celsius, and then throws InvalidEnumArgumentException.
        /// DisplayType, ProductFilterStrength, SpeedUnit and any other type fall through without a
        /// check.
        /// </summary>
        private void ValidateEnum(Enum value)
        {
            switch (value)
            {
                case UnitType type:
                    if (!Enum.IsDefined(typeof(UnitType), type))
                    {
                        _unitSettings.SetActiveUnitType(UnitType.Weight);
                        throw new InvalidEnumArgumentException(ResourceStrings.SelectedUnitType);
                    }
                    break;
                case WeightUnit type:
                    if (!Enum.IsDefined(typeof(WeightUnit), type))
                    {
                        _unitSettings.SetActiveWeightUnit(WeightUnit.kg);
                        throw new InvalidEnumArgumentException(ResourceStrings.WeightUnit);
                    }
                    break;
                case VolumeUnit type:
                    if (!Enum.IsDefined(typeof(VolumeUnit), type))
                    {
                        _unitSettings.SetActiveVolumeUnit(VolumeUnit.bu);
                        throw new InvalidEnumArgumentException(ResourceStrings.VolumeUnit);

                    }
                    break;
                case AreaUnit type:
                    if (!Enum.IsDefined(typeof(AreaUnit), type))
                    {
                        _unitSettings.SetActiveAreaUnit(AreaUnit.ac);
                        throw new InvalidEnumArgumentException(ResourceStrings.AreaUnit);
                    }
                    break;
                case DensityUnit type:
                    if (!Enum.IsDefined(typeof(DensityUnit), type))
                    {
                        _unitSettings.SetActiveDensityUnit(DensityUnit.PoundsPerBushel);
                        throw new InvalidEnumArgumentException(ResourceStrings.DensityUnit);
                    }
                    break;
                case TemperatureUnit type:
                    if (!Enum.IsDefined(typeof(TemperatureUnit), type))
                    {
                        _unitSettings.SetActiveTemperatureUnit(TemperatureUnit.C);
                        throw new InvalidEnumArgumentException(ResourceStrings.TemperatureUnit);
                    }
                    break;
                case ProductValueResolution resolution:
                    if (!Enum.IsDefined(typeof(ProductValueResolution), resolution))
                    {
                        _unitSettings.SetActiveWeightStepResolution(ProductValueResolution.Ten);
                        throw new InvalidEnumArgumentException(ResourceStrings.StepResolution);
                    }
                    break;
            }
        }

        /// <summary>
        /// An offset edit also refreshes the Save button, although IsCropValid only reads TempCrop.
        /// </summary>
        private void TempOffset_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Returns the first offset that matches both the crop and the cart. When there is none, it
        /// returns a new zero offset for that pair without storing it, so Save queues an update for
        /// it only if the user changes its value.
        /// </summary>
        private MoistureOffset GetOffsetOrDefault(ObservableCollection<MoistureOffset> moistureOffsets, Guid cropId, long cartGuid)
        {
            var offset = moistureOffsets.FirstOrDefault(m => m.CropId == cropId && m.CartGuid == cartGuid);
            if (offset is null)
            {
                offset = new MoistureOffset();
                offset.CartGuid = cartGuid;
                offset.CropId = cropId;
                offset.Offset = 0;
            }

            return offset;
        }
    }
}
