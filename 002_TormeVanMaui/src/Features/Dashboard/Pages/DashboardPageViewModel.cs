using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects.Raw;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.Merlin;

namespace TormeVan.Maui.Features.Dashboard.Pages;

/// <summary>
/// The dashboard's view model: the live cart weight in the chosen unit, zero, the active truck and bin
/// with their totals and the steer lock mode. A change in the active farm objects, the unit settings or
/// the machine status is raised again as this view model's own change, so the page's bindings follow it.
/// </summary>
public partial class DashboardPageViewModel : BasePageViewModel
{
    private readonly IMerlinSettingsParameter _merlinSettingsParameter;
    private readonly IMachineControlParameter _machineControlParameter;
    private readonly ISetControllerFarmInfo _setControllerFarmInfo;
    private readonly IMasterDataManager _masterDataManager;

    public DashboardPageViewModel(BasePageService basePageService,
                                  IActiveFarmObjects activeFarmObjects,
                                  IUnitSettings unitSettings,
                                  IMerlinWeightParameter merlinWeightParameter,
                                  IMerlinSettingsParameter merlinSettingsParameter,
                                  IMachineControlParameter machineControlParameter,
                                  ISetControllerFarmInfo setControllerFarmInfo,
                                  IMasterDataManager masterDataManager)
        : base(basePageService)
    {
        ActiveFarmObjects = activeFarmObjects;
        UnitSettings = unitSettings;
        MerlinWeightParameter = merlinWeightParameter;
        _merlinSettingsParameter = merlinSettingsParameter;
        _machineControlParameter = machineControlParameter;
        _setControllerFarmInfo = setControllerFarmInfo;
        _masterDataManager = masterDataManager;

        ActiveFarmObjects.PropertyChanged += (_, _) => RefreshActives();
        UnitSettings.PropertyChanged += (_, _) => OnPropertyChanged(nameof(UnitSettings));
        MachineStatusParameter.PropertyChanged += (_, _) => OnPropertyChanged(nameof(MachineStatusParameter));
        OperationModeManager.PropertyChanged += (_, _) => OnPropertyChanged(nameof(IsConnectedAsMaster));
        RefreshActives();
    }

    public IActiveFarmObjects ActiveFarmObjects { get; }
    public IUnitSettings UnitSettings { get; }
    public IMerlinWeightParameter MerlinWeightParameter { get; }

    public bool IsConnectedAsMaster => OperationModeManager.IsConnectedAsMaster;

    /// <summary>The trucks of the farm info, which the truck popup offers.</summary>
    public IEnumerable<Truck> Trucks => _masterDataManager.FarmInfo?.Trucks ?? Enumerable.Empty<Truck>();

    public Truck ActiveTruck => ActiveFarmObjects.ActiveTruck;

    [ObservableProperty]
    private bool _truckIsClearing;

    [ObservableProperty]
    private double _parentAccumulatedWeightKg;

    [ObservableProperty]
    private double _parentWeightCapacityKg;

    public bool CanClearTruck => ActiveFarmObjects.ActiveTruck != null;

    public bool HasCompartments => ActiveFarmObjects.ActiveTruck?.Compartments?.Count > 0;

    public bool BinVolumeWarningLimitExceeded => ActiveFarmObjects.ActiveBin is Bin bin
                                                 && bin.VolumeCapacityBushels > 0
                                                 && bin.AccumulatedVolumeBushels > bin.VolumeCapacityBushels;

    /// <summary>The steer lock control shows once the controller reports a steer lock state.</summary>
    public bool VisibleSteerLockControl => MachineStatusParameter.SteerLockSmState != SteerLockSmState.Root;

    private void RefreshActives()
    {
        // The parent truck holds the totals of all its compartments; a truck without one is its own parent.
        var truck = ActiveFarmObjects.ActiveTruck;
        var parent = truck?.ParentTruck ?? truck;
        ParentAccumulatedWeightKg = parent?.AccumulatedWeightKg ?? 0;
        ParentWeightCapacityKg = parent?.WeightCapacityKg ?? 0;
        OnPropertyChanged(nameof(ActiveFarmObjects));
        OnPropertyChanged(nameof(ActiveTruck));
        OnPropertyChanged(nameof(CanClearTruck));
        OnPropertyChanged(nameof(HasCompartments));
        OnPropertyChanged(nameof(BinVolumeWarningLimitExceeded));
    }

    /// <summary>Zero/tare: the controller takes the present weight as zero.</summary>
    [RelayCommand]
    private void Zero() => _merlinSettingsParameter.ZeroScale();

    /// <summary>Steps to the next display unit (kg, lbs, t, bu, m3).</summary>
    [RelayCommand]
    private void CycleUnits() => UnitSettings.CycleUnitSettings();

    [RelayCommand]
    private async Task SelectTruck(Truck truck)
    {
        if (truck == null || truck == ActiveFarmObjects.ActiveTruck) return;
        _setControllerFarmInfo.SetControllerTruckInfo(new SetActiveTruckInfo(ActiveFarmObjects.ActiveTruck, truck));
        await ActiveFarmObjects.UpdateActivesFromController();
    }

    /// <summary>
    /// Clears the active truck's load: the controller gets the truck back with no accumulated weight or
    /// volume. A press while a clear is in progress does nothing.
    /// </summary>
    [RelayCommand]
    private async Task ClearTruck(bool isClearing)
    {
        if (isClearing || ActiveFarmObjects.ActiveTruck is not Truck truck) return;
        TruckIsClearing = true;
        try
        {
            var cleared = truck.ShallowCopy();
            cleared.AccumulatedWeightKg = 0;
            cleared.AccumulatedVolumeBushels = 0;
            _setControllerFarmInfo.SetControllerTruckInfo(new SetActiveTruckInfo(truck, cleared));
            await ActiveFarmObjects.UpdateActivesFromController();
        }
        finally
        {
            TruckIsClearing = false;
        }
    }

    [RelayCommand]
    private Task SelectBinTapped() => NavigateAsync("SelectBinPage",
        new SelectBinPageViewModelAttributes(PageDataType.Current, FarmInfoActionPermission.Allow, TransferSelection.None));

    [RelayCommand]
    private Task SelectBinLongPressed() => NavigateAsync("BinTransfersPage", new BinTransfersPageViewModelAttributes(PageDataType.Current, null, true));

    /// <summary>Writes the active bin's capacity to the controller as the limit it warns at.</summary>
    [RelayCommand]
    private void SetBinLimitWarningValue()
    {
        if (ActiveFarmObjects.ActiveBin is Bin bin)
            _setControllerFarmInfo.SetControllerBinInfo(new SetActiveBinInfo(bin, bin));
    }

    /// <summary>Steps the steer lock mode: locked, manual, automatic, then locked again.</summary>
    [RelayCommand]
    private void ChangeSteerLockMode()
    {
        var next = (SteerLockMode)(((int)MachineStatusParameter.SteerLockMode + 1) % 3);
        _machineControlParameter.SendSteerLockMode(next);
    }
}
