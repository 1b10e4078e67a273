/*
 * Bundles what the unload filter page needs: the farm data, filter kind and grouping are fixed at
 * construction, while the four selections are read from the wrapped filter.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.UnloadOperations.Models;

public class FilterUnloadsPageViewModelAttributes
{
    private readonly FarmInfoFilter _farmInfoFilter;
    public FilterUnloadsPageViewModelAttributes(FarmInfo farmInfo, FarmInfoFilter farmInfoFilter,
        FilterType filterType, Enums.UnloadOperationGrouping groupType)
    {
        _farmInfoFilter = farmInfoFilter;
        FarmInfo = farmInfo;
        FilterType = filterType;
        GroupType = groupType;
    }

    public FarmInfo FarmInfo { get; }
    public FilterType FilterType { get; }
    public Enums.UnloadOperationGrouping GroupType { get; }

    /// <summary>
    /// Each selection is read from the filter on every access rather than copied, so it reflects
    /// whatever the filter holds at that moment.
    /// </summary>
    public Client SelectedClient => _farmInfoFilter.SelectedClient;
    public TormeVan.Farm.FarmObjects.Farm SelectedFarm => _farmInfoFilter.SelectedFarm;
    public Field SelectedField => _farmInfoFilter.SelectedField;
    public Crop SelectedCrop => _farmInfoFilter.SelectedCrop;
}
