/*
 * Shows the truckloads of a single truck. When page attributes of the expected type arrive, it
 * resolves a data manager for their page data type and groups that manager's viewable unloads into
 * Truckload objects, newest first. The sort command later reorders that same collection through
 * the sort service. The list stays empty until attributes arrive, because the data manager is only
 * set then.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Tools;
using Velmezo.SyvofenApp.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class TruckloadViewForTruckPageViewModel : BasePageViewModel
{
    [ObservableProperty]
    [NotNull]
    private IUnitSettings? _unitSettings;

    [ObservableProperty]
    private IEnumerable<Truckload> _truckloads;

    [ObservableProperty]
    private IEnumerable<SortMethod> _sortFilters;

    [ObservableProperty]
    private SortMethod _selectedSortFilter;

    [ObservableProperty]
    private ListSortDirection _selectedSortDirection;

    private readonly ILog? _logger;
    private readonly IServiceResolver _serviceResolver;
    private readonly IFarmObjectSortService _farmObjectSortService;
    /// <summary>
    /// Holds the most recently received attributes of the expected type; they supply both the page
    /// data type and the selected truck.
    /// </summary>
    private TruckloadViewForTruckPageViewModelAttributes _attributes;
    /// <summary>
    /// Stays null until OnAttributesReceived resolves it, so GetTruckloadsForTruck must not run
    /// before then.
    /// </summary>
    private IDataManager? _dataManager;

    public TruckloadViewForTruckPageViewModel(ILogProvider logProvider, BasePageService basePageService, 
        IServiceResolver serviceResolver, IUnitSettings unitSettings, IFarmObjectSortService farmObjectSortService) : base(basePageService)
    {
        _logger = logProvider.GetLogger<TruckloadViewForTruckPageViewModel>();
        _serviceResolver = serviceResolver;
        UnitSettings = unitSettings;
        _farmObjectSortService = farmObjectSortService;

        // The picker starts on the first unload filter in ascending order.
        SortFilters = TormeVan.Core.Archives.Constants.SortControlFilters.UnloadsFilters;
        SelectedSortFilter = SortFilters.First();
        SelectedSortDirection = ListSortDirection.Ascending;
        _truckloads = [];
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        // Attributes of any other type leave the list and the data manager unchanged and only
        // reach the base class.
        if (attributes is not TruckloadViewForTruckPageViewModelAttributes truckViewModelAttributes)
            return base.OnAttributesReceived(attributes);
        _attributes = truckViewModelAttributes;
        // This must come before the next line, which reads the data manager.
        _dataManager = _serviceResolver.GetDataManager(_attributes.PageDataType);
        Truckloads = GetTruckloadsForTruck(_attributes.SelectedTruck);
       
        return base.OnAttributesReceived(attributes);
    }

    [RelayCommand]
    private void SortChanged(SortParameter sortParameter)
    {
        // Sorts the list currently shown and assigns the result back, so the page is notified of
        // the new order.
        Truckloads = _farmObjectSortService.SortTruckloads(Truckloads, sortParameter.SortMethod, sortParameter.SortDirection);
    }
    
    private IEnumerable<Truckload> GetTruckloadsForTruck(Truck truck)
    {
        // A non-null, non-empty Compartments list makes the truck the parent, matched on
        // ParentTruckId. A null or empty list falls through to the compartment branch below. For
        // example, four unloads sharing two ParentTruckloadId values become two truckloads.
        if (truck.Compartments != null && truck.Compartments?.Count != 0)
        {
            return _dataManager.ViewableUnloads
                .Where(u => u.ParentTruckId == truck.Id) // Only where this truck is the load, not the compartment
                .Distinct() // Multiple tags could be in the view and we need to use distinct Unloads
                .ToList()
                .GroupBy(unload => new { unload.ParentTruckloadId, unload.ParentTruckId })
                .Select(unloadGroup => new Truckload(unloadGroup.ToList(), UnitSettings.WeightConverter)) // Create unloads
                .OrderByDescending(truckload => truckload.DateTimeForOrdering) // Use last unload date for sorting
                .ToList();
        }

        // Here the truck is matched as the compartment itself, and unloads are grouped by their
        // own TruckloadId and TruckId.
        return _dataManager.ViewableUnloads
            .Where(u => u.TruckId == truck.Id) // Only where this truck is the compartment
            .Distinct() // Multiple tags could be in the view and we need to use distinct Unloads
            .ToList()
            .GroupBy(unload => new { unload.TruckloadId, unload.TruckId })
            .Select(unloadGroup => new Truckload(unloadGroup.ToList(), UnitSettings.WeightConverter)) // Create unloads
            .OrderByDescending(truckload => truckload.DateTimeForOrdering) // Use last unload date for sorting 
            .ToList();
    }
}
