/*
 * Holds the unload selection page settings: the page data type goes to the base attributes, and
 * the filtering and new-unload flags are fixed at construction.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.ViewModelAttributes;


namespace TormeVan.Maui.Features.UnloadOperations.Models;

public class UnloadSelectPageViewModelAttributes : BaseViewModelAttributes
{
    public UnloadSelectPageViewModelAttributes(PageDataType pageDataType, bool allowFiltering,
        bool allowNewUnloads, FarmInfoFilter clientFarmFieldFilter) : base(pageDataType)
    {
        AllowFiltering = allowFiltering;
        AllowNewUnloads = allowNewUnloads;
        ClientFarmFieldFilter = clientFarmFieldFilter;
    }

    public bool AllowFiltering { get; }
    public bool AllowNewUnloads { get; }

    /// <summary>
    /// Unlike the two flags, this filter has a setter, so callers can replace it after
    /// construction.
    /// </summary>
    public FarmInfoFilter ClientFarmFieldFilter { get; set; }

}
