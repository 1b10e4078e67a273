/*
 * Holds the active farm objects, the unit settings and the weight parameter for the operator page
 * to bind to directly. It offers one command, which asks the settings parameter to zero the scale.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Parameters.Merlin;

namespace TormeVan.Maui.Features.OperatorMode.Pages;

public partial class OperatorModePageViewModel : BasePageViewModel
{
    private readonly IMerlinSettingsParameter _merlinSettingsParameter;

    public OperatorModePageViewModel(BasePageService basePageService, IActiveFarmObjects activeFarmObjects, IUnitSettings unitSettings,
                                     IMerlinWeightParameter merlinWeightParameter, IMerlinSettingsParameter merlinSettingsParameter)
        : base(basePageService)
    {
        ActiveFarmObjects = activeFarmObjects;
        UnitSettings = unitSettings;
        MerlinWeightParameter = merlinWeightParameter;
        _merlinSettingsParameter = merlinSettingsParameter;
    }

    public IActiveFarmObjects ActiveFarmObjects { get; }
    public IUnitSettings UnitSettings { get; }
    public IMerlinWeightParameter MerlinWeightParameter { get; }

    /// <summary>
    /// This is the same zero call the dashboard makes, so both pages zero the scale the same way.
    /// </summary>
    [RelayCommand]
    private void Zero() => _merlinSettingsParameter.ZeroScale();
}
