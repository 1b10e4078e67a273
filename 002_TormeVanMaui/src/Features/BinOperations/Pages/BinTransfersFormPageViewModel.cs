/*
 * Backs a form for creating or editing a bin transfer, keeping all edits on a working transfer
 * (TempBinTransfer). OnAttributesReceived must run before any command: it stores the page
 * attributes, picks the data manager for their PageDataType and builds the working transfer. It
 * does this either from an existing transfer or as a new transfer that uses the crop whose id
 * equals EConstants.DefaultGuid. Bin and crop pickers return their choices through
 * OnAttributesReceivedReversed. Save and Delete hand the result to BinTransferSummaryPage instead
 * of writing it here.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm;
using TormeVan.Core.Master;
using Common.Logging;
using Common.Tools;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransfersFormPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Replacing the settings object re-raises both capacity values, because their conversion goes
    /// through its WeightConverter.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SourceWeightCapacityKg))]
    [NotifyPropertyChangedFor(nameof(DestinationWeightCapacityKg))]
    private IUnitSettings _unitSettings;

    /// <summary>
    /// The transfer passed in for editing. A non-null value is the only thing that puts the form
    /// into edit mode.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEditMode))]
    private BinTransfer _binTransferToEdit;

    /// <summary>
    /// The working transfer that every command mutates. The attribute notifications fire only when
    /// this reference is replaced, not when its members change.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SourceWeightCapacityKg))]
    [NotifyPropertyChangedFor(nameof(DestinationWeightCapacityKg))]
    private BinTransfer _tempBinTransfer;
    /// <summary>
    /// Makes the queued-changes alert show at most once for this view model instance, however often
    /// the page reappears.
    /// </summary>
    private bool _viewOnlyAlertDisplayed;

    private ILog _logger;
    private IUserDialogs _userDialogs;
    private readonly IServiceResolver _serviceResolver;
    /// <summary>
    /// Kept so Save and Delete can pass the same PageDataType on to the summary page.
    /// </summary>
    private BinTransfersFormPageViewModelAttributes _attributes;
    /// <summary>
    /// Resolved from the PageDataType in OnAttributesReceived; it is null until then.
    /// </summary>
    private IDataManager _dataManager;

    /// <summary>
    /// Using the temp transfer's crop, density, and bin capacity to calculate the source capacity in kilograms.
    /// </summary>
    public double SourceWeightCapacityKg => TempBinTransfer == null
        ? 0
        : UnitSettings.WeightConverter.ConvertBushelsToKg(TempBinTransfer.Source.VolumeCapacityBushels, TempBinTransfer.Density);

    /// <summary>
    /// Using the temp transfer's crop, density, and bin capacity to calculate the destination capacity in kilograms.
    /// </summary>
    public double DestinationWeightCapacityKg => TempBinTransfer == null
        ? 0
        : UnitSettings.WeightConverter.ConvertBushelsToKg(TempBinTransfer.Destination.VolumeCapacityBushels, TempBinTransfer.Density);
    public bool IsEditMode => BinTransferToEdit != null;
    /// <summary>
    /// Virtual, so a derived class can supply the connection state instead of reading
    /// OperationModeManager.
    /// </summary>
    protected virtual bool IsConnectedAsMaster => OperationModeManager.IsConnectedAsMaster;

    public BinTransfersFormPageViewModel(IUserDialogs userDialogs,
        ILogProvider logprovider,
        IServiceResolver serviceResolver,
        IUnitSettings unitSettings,
        BasePageService basePageService) : base(basePageService)
    {
        _logger = logprovider.GetLogger<BinTransfersFormPageViewModel>();
        _userDialogs = userDialogs;
        _serviceResolver = serviceResolver;
        UnitSettings = unitSettings;
    }
    
    public override Task OnAppearingAsync()
    {
        // The alert runs on a task that is not awaited, so appearing completes without waiting for
        // the user to dismiss it.
        Task.Run(async () =>
        {
            if (!IsConnectedAsMaster && !_viewOnlyAlertDisplayed)
            {
                // The flag is set before awaiting the alert, so an appearance that happens while
                // the alert is still open does not show a second one.
                _viewOnlyAlertDisplayed = true;
                await _userDialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.ChangesWillBeQueued,
                    Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
                });
            }
        }).ThrowsExceptionOnMainThread();
        
        return base.OnAppearingAsync();
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        if (attributes is BinTransfersFormPageViewModelAttributes binTransferAttributes)
        {
            _attributes = binTransferAttributes;
            // The data manager depends on PageDataType, and its FarmInfo supplies the default crop
            // and OutBin used below.
            _dataManager = _serviceResolver.GetDataManager(binTransferAttributes.PageDataType);

            if (binTransferAttributes.BinTransfer != null)
            {
                BinTransferToEdit = binTransferAttributes.BinTransfer;
                // Edits go to the copy, so BinTransferToEdit stays the original for the summary
                // page to compare against.
                TempBinTransfer = BinTransferToEdit.ShallowCopy();
            }
            else if (binTransferAttributes.Bin != null)
            {
                // A new transfer starts from the given bin as source with OutBin as destination.
                // If no crop matches EConstants.DefaultGuid, TempBinTransfer is not set.
                var noCrop = _dataManager.FarmInfo.Crops.FirstOrDefault(c => c.Id.Equals(EConstants.DefaultGuid));
                var outBin = _dataManager.FarmInfo.OutBin;
                if (noCrop != null)
                {
                    TempBinTransfer = new BinTransfer
                    {
                        Id = Guid.NewGuid(),
                        Source = binTransferAttributes.Bin,
                        Destination = outBin,
                        Crop = noCrop,
                        Density = noCrop.Density,
                        DateTime = DateTime.UtcNow,
                        LastModifiedDate = DateTime.UtcNow,
                        Weight = 0
                    };
                }
            }
            else
            {
                // With neither a transfer nor a bin supplied, both ends start as OutBin until the
                // user picks bins.
                var noCrop = _dataManager.FarmInfo.Crops.FirstOrDefault(c => c.Id.Equals(EConstants.DefaultGuid));
                if (noCrop != null)
                {
                    TempBinTransfer = new BinTransfer
                    {
                        Id = Guid.NewGuid(),
                        Source = _dataManager.FarmInfo.OutBin,
                        Destination = _dataManager.FarmInfo.OutBin,
                        Crop = noCrop,
                        Density = noCrop.Density,
                        DateTime = DateTime.UtcNow,
                        LastModifiedDate = DateTime.UtcNow,
                        Weight = 0
                    };
                }
            }
        }
        
        return base.OnAttributesReceived(attributes);
    }

    /// <summary>
    /// Receives values returned by the picker pages this view model opens: a Crop from SelectCrop,
    /// or a TransferBinSelect from SelectSource and SelectDestination.
    /// </summary>
    protected override Task OnAttributesReceivedReversed(object attributes)
    {
        switch (attributes)
        {
            case Crop crop:
                TempBinTransfer.Crop = crop;
                TempBinTransfer.Density = crop.Density;;
                // Raised by hand because changing members of TempBinTransfer does not trigger the
                // NotifyPropertyChangedFor attributes.
                OnPropertyChanged(nameof(SourceWeightCapacityKg));
                OnPropertyChanged(nameof(DestinationWeightCapacityKg));
                break;
            case TransferBinSelect binSelect:
                // SelectMode carries the TransferSelection passed when the picker was opened, so
                // only the matching end and its capacity change.
                switch (binSelect.SelectMode)
                {
                    case TransferSelection.Source:
                        TempBinTransfer.Source = binSelect.SelectedBin;
                        OnPropertyChanged(nameof(SourceWeightCapacityKg));
                        break;
                    case TransferSelection.Destination:
                        TempBinTransfer.Destination = binSelect.SelectedBin;
                        OnPropertyChanged(nameof(DestinationWeightCapacityKg));
                        break;
                }
                break;
        }

        return base.OnAttributesReceivedReversed(attributes);
    }

    [RelayCommand]
    private async Task EnterTransferAmount()
    {
        // kgValue stays 0 when the text does not parse or the unit type is neither weight nor
        // volume, so the stored weight becomes 0.
        var kgValue = 0d;
        var format = "{0:#,##0}";
        var inputType = InputType.Number;
        // Pounds and cubic metres get three decimals and decimal input; every other unit is shown
        // as a whole number. For example, 12345.6789 shows as 12,345.679 in the first case and
        // 12,346 otherwise.
        if ((UnitSettings.UnitType == UnitType.Weight && UnitSettings.WeightUnit == WeightUnit.lbs)
            || (UnitSettings.UnitType == UnitType.Volume && UnitSettings.VolumeUnit == VolumeUnit.m3))
        {
            format = "{0:#,##0.000}";
            inputType = InputType.DecimalNumber;
        }
        
        // The prompt is pre-filled in the user's unit, weight or volume, and left empty when the
        // current weight is 0.
        var result = await _userDialogs.PromptAsync(new PromptConfig
        {
            OkText = ResourceStrings.Save,
            CancelText = ResourceStrings.Cancel,
            IsCancellable = true,
            InputType = inputType,
            Title = "Enter Transfer Amount (" + UnitSettings.CurrentProductUnitString + ")",
            Text = TempBinTransfer.WeightInSelectedUnits == 0 ? String.Empty : String.Format(format,
                UnitSettings.UnitType == UnitType.Weight
                    ? TempBinTransfer.WeightInSelectedUnits
                    : TempBinTransfer.VolumeInSelectedUnits)
        });
        if (result.Ok)
        {
            if (Double.TryParse(result.Text, out var value))
            {
                switch (UnitSettings.UnitType)
                {
                    case UnitType.Weight:
                        kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(value, UnitSettings.WeightUnit);
                        break;
                    case UnitType.Volume:
                        kgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(value,
                            TempBinTransfer.Density, UnitSettings.VolumeUnit);
                        break;
                }
            }

            // Only a confirmed prompt touches the weight. The value is always stored in kilograms,
            // whatever unit was entered.
            TempBinTransfer.Weight = kgValue;
        }
    }

    [RelayCommand]
    private async Task SelectSource()
    {
        // Bin changes are denied on the picker. The TransferSelection tells the returned result
        // which end of the transfer to set.
        await NavigateAsync(nameof(SelectBinPage),
            args: new SelectBinPageViewModelAttributes(PageDataType.Current,
                FarmInfoActionPermission.Denied, TransferSelection.Source));
    }

    [RelayCommand]
    private async Task SelectDestination()
    {
        await NavigateAsync(nameof(SelectBinPage),
            args: new SelectBinPageViewModelAttributes(PageDataType.Current,
                FarmInfoActionPermission.Denied, TransferSelection.Destination));
    }

    [RelayCommand]
    private async Task SelectCrop()
    {
        await NavigateAsync(nameof(CropOperations.Pages.SelectCropPage),
            args: new Velmezo.SyvofenApp.Maui.Features.CropOperations.Models.SelectCropPageViewModelAttributes(PageDataType.Current, false));
    }

    [RelayCommand]
    private async Task SelectDateTime()
    {
        // The stored time is UTC; the pickers show local time.
        var localDateTime = TempBinTransfer.DateTime.ToLocalTime();
        var dateResult = await _userDialogs.DatePromptAsync(new DatePromptConfig()
        {
            Title = "Select Transfer Date",
            SelectedDate = localDateTime,
            iOSPickerStyle = iOSPickerStyle.Compact
        });

        if (dateResult != null && dateResult.Ok)
        {
            // Only the date part of the chosen date is kept, and the time prompt then supplies the
            // time of day. For example, picking 14:30 adds 14 h 30 min to midnight of that date.
            var selectedDateTime = dateResult.SelectedDate.Date;

            var timeResult = await _userDialogs.TimePromptAsync(new TimePromptConfig()
            {
                Title = "Select Transfer Time",
                SelectedTime = localDateTime.TimeOfDay,
                iOSPickerStyle = iOSPickerStyle.Compact
            });

            // Cancelling either prompt leaves the stored DateTime unchanged.
            if (timeResult != null && timeResult.Ok)
            {
                selectedDateTime = selectedDateTime.Add(timeResult.SelectedTime);
                // Converted back so the transfer keeps holding UTC; a value of unspecified kind is
                // treated as local by ToUniversalTime.
                TempBinTransfer.DateTime = selectedDateTime.ToUniversalTime();
            }
        }
    }
    
    [RelayCommand]
    private async Task EnterDensityAmount()
    {
        var result = await _userDialogs.PromptAsync($"Enter Crop Density ({UnitSettings.DensityUnit.ToString(true)})", 
            null, null, null, "", InputType.DecimalNumber);
        if (result.Ok)
        {
            if (Double.TryParse(result.Text, out var value))
            {
                // The value is checked after conversion to pounds per bushel, and only a value
                // passing that check is stored.
                value = UnitManager.ConvertSelectedDensityUnitToPoundsPerBushel(value);
                
                if (Verify.CropDensity(value))
                {
                    // The stored density is in pounds per bushel after the conversion above, and
                    // the capacities are raised again because they depend on it.
                    TempBinTransfer.Density = ControllerValueFormatter.LimitDensityDecimals(value);
                    OnPropertyChanged(nameof(SourceWeightCapacityKg));
                    OnPropertyChanged(nameof(DestinationWeightCapacityKg));
                }
                else
                {
                    // The allowed range is shown in the user's density unit, converted from the
                    // pounds-per-bushel limits.
                    await _userDialogs.AlertAsync(string.Format(ResourceStrings.InvalidCropDensity,
                        UnitManager.ConvertToSelectedDensity(EConstants.CROP_MIN_DENSITY),
                        UnitManager.ConvertToSelectedDensity(EConstants.CROP_MAX_DENSITY),
                        UnitSettings.DensityUnit.ToString(true)));
                }
            }
        }
    }

    [RelayCommand]
    private async Task Delete()
    {
        // Only an existing transfer can be deleted through the summary page. A new transfer has
        // never been stored, so going back simply discards it.
        if (IsEditMode)
        {
            await NavigateAsync(nameof(BinTransferSummaryPage),
                args: new BinTransferSummaryPageViewModelAttributes(_attributes.PageDataType,
                    transferToDelete: BinTransferToEdit)
            );
        }
        else
        {
            await NavigateBackAsync();
        }
    }

    [RelayCommand]
    private async Task Save()
    {
        if (IsEditMode)
        {
            // Passes the original and the edited copy together, so the summary page receives both
            // versions.
            await NavigateAsync(nameof(BinTransferSummaryPage),
                args: new BinTransferSummaryPageViewModelAttributes(_attributes.PageDataType,
                    transferSummaryData: new TransferSummaryData(BinTransferToEdit, TempBinTransfer))
                );
        }
        else
        {
            // A new transfer has no original, so only the working copy is passed.
            await NavigateAsync(nameof(BinTransferSummaryPage),
                args: new BinTransferSummaryPageViewModelAttributes(_attributes.PageDataType,
                    transferSummaryData: new TransferSummaryData(TempBinTransfer))
                );
        }
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await NavigateBackAsync();
    }
}
