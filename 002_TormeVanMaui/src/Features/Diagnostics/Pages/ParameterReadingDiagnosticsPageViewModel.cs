/*
 * A primary constructor exposes six parameter containers as get-only properties for the page to
 * bind. The connection and controller-type properties are read fresh on each get. Six totals are
 * computed each time the page appears: open season, archived, and their sum, each in both kg and
 * bushels. Both volume totals use one helper that converts each load with its own crop density. An
 * override chains the connection and controller-type notifications onto ControllerStatus changes.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using TormeVan.Common.Converters;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Parameters.MachineHours;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.UnloadWeightChange;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

/// <summary>
/// Hands the controller's parameter containers to the parameter readings page and totals the
/// unloads of the open season (master data) and of the archives, in kg and bushels.
/// </summary>
public partial class ParameterReadingDiagnosticsPageViewModel(BasePageService basePageService,
    ICartParameter cartParameter,
    IMachineHoursParameter machineHoursParameter,
    IMachineSensorReadingParameter machineSensorReadingParameter,
    IMerlinWeightParameter merlinWeightParameter,
    ICurrentControllerFarmInfoParameter currentFieldCropParameter,
    IUnloadWeightChangeParameter unloadWeightChangeParameter,
    IMasterDataManager masterDataManager,
    IGetArchiveService getArchiveService,
    IWeightConverter weightConverter) : BasePageViewModel(basePageService)
{
    public ICartParameter CartParameter { get; } = cartParameter;
    public IMachineHoursParameter MachineHoursParameter { get; } = machineHoursParameter;
    public IMachineSensorReadingParameter MachineSensorReadingParameter { get; } = machineSensorReadingParameter;
    public IMerlinWeightParameter MerlinWeightParameter { get; } = merlinWeightParameter;
    public ICurrentControllerFarmInfoParameter CurrentFieldCropParameter { get; } = currentFieldCropParameter;
    public IUnloadWeightChangeParameter UnloadWeightChangeParameter { get; } = unloadWeightChangeParameter;

    /// <summary>
    /// These three are computed on every get and raise no change of their own. The second and third
    /// are re-announced by the OnPropertyChanged override below.
    /// </summary>
    public string SelectedWeightUnit => VelmezoSavedProperties.WeightUnit.ToString();
    public bool IsControllerConnected => DeviceConnection.ConnectionStatus;
    public string ControllerType => DeviceConnection.DeviceInformation?.HardwarePlatform.ToString();

    [ObservableProperty] private double _totalOpenSeasonWeight;
    [ObservableProperty] private double _totalOpenSeasonVolume;
    [ObservableProperty] private double _totalArchivedWeight;
    [ObservableProperty] private double _totalArchivedVolume;
    [ObservableProperty] private double _totalAvailableDataWeight;
    [ObservableProperty] private double _totalAvailableDataVolume;

    public override async Task OnAppearingAsync()
    {
        await base.OnAppearingAsync();

        // All totals are rebuilt from scratch on every appearance, so they include unloads added
        // or archived since the last visit.
        var openSeason = masterDataManager.ViewableUnloads;
        TotalOpenSeasonWeight = openSeason.Sum(u => u.Weight);
        TotalOpenSeasonVolume = openSeason.Sum(Bushels);

        var archived = new List<ILoad>();
        // Headers are loaded one after another, each awaited in turn, so the wait grows with the
        // number of archives. Unloads are gathered first and summed once at the end.
        foreach (var header in getArchiveService.GetArchiveHeaders())
        {
            // A header whose file fails to load gives null (the service has already told the user).
            var archiveData = await getArchiveService.LoadArchiveDataForHeader(header);
            if (archiveData != null)
            {
                // Deleted archived unloads are left out. The open-season list above is summed
                // exactly as the manager gives it, with no filter of this kind.
                archived.AddRange(archiveData.Unloads.Where(u => !u.Deleted));
            }
        }
        TotalArchivedWeight = archived.Sum(u => u.Weight);
        TotalArchivedVolume = archived.Sum(Bushels);

        // Example: 12,000 kg of open season plus 30,000 kg archived gives 42,000 kg available; the
        // volumes add up the same way.
        TotalAvailableDataWeight = TotalOpenSeasonWeight + TotalArchivedWeight;
        TotalAvailableDataVolume = TotalOpenSeasonVolume + TotalArchivedVolume;
    }

    /// <summary>
    /// The base view model re-evaluates ControllerStatus on every link change, so the connection
    /// and controller type follow it.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // The base runs first, so its own handling of the change happens before the extra
        // notifications.
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(ControllerStatus))
        {
            OnPropertyChanged(nameof(IsControllerConnected));
            OnPropertyChanged(nameof(ControllerType));
        }
    }

    /// <summary>
    /// Each load is converted with its own density, so a mix of crops adds up correctly as bushels.
    /// Summing the kg first and converting once would not allow for the different densities.
    /// </summary>
    private double Bushels(ILoad load) => weightConverter.ConvertKgToBushels(load.Weight, load.CropDensity);
}
