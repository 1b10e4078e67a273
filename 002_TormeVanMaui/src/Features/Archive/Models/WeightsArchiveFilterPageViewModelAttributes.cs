/*
 * Holds farm data, a filter type and a filter object whose client, farm, field and crop selections
 * are exposed as nullable read-only properties.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.Archive.Models;

public class WeightsArchiveFilterPageViewModelAttributes(FarmInfo farmInfo,
    FarmInfoFilter farmInfoFilter, FilterType filterType)
{
    private FarmInfoFilter _farmInfoFilter = farmInfoFilter;
    public FarmInfo FarmInfo { get; } = farmInfo;
    public FilterType FilterType { get; } = filterType;

    /// <summary>
    /// Each of these reads the stored filter on every access and may be null.
    /// </summary>
    public Client? SelectedClient => _farmInfoFilter.SelectedClient;
    public TormeVan.Farm.FarmObjects.Farm? SelectedFarm => _farmInfoFilter.SelectedFarm;
    public Field? SelectedField => _farmInfoFilter.SelectedField;
    public Crop? SelectedCrop => _farmInfoFilter.SelectedCrop;
}
