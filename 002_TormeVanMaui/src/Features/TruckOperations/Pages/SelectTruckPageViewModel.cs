/*
 * Shows the farm's top-level trucks, sorted, and lets the user pick one, view its truckloads, add
 * or edit a truck, or fill a Load's truck fields before choosing a truckload. Navigation
 * attributes set the page mode, the editing flag and the data manager, and OnAppearingAsync, Edit
 * and the change handler all read that data manager. While the page is visible it listens to the
 * farm's truck collection and re-sorts on every change. Sorting runs on a worker thread, and a run
 * counter makes sure only the newest result reaches Trucks. Coming back with an AddNew farm
 * operation re-sorts the list with the new truck included.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Features.TruckOperations.Enums;
using TormeVan.Maui.Features.TruckOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using Velmezo.SyvofenApp.Maui.Features.UnloadOperations.Models;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.FarmObjects;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class SelectTruckPageViewModel : BasePageViewModel
{
    [ObservableProperty]
    private bool _allowEditing;

    [ObservableProperty]
    private IUnitSettings _unitSettings;

    [ObservableProperty] private IEnumerable<Truck> _trucks;

    [ObservableProperty] private bool _viewTruckloadsEnabled;

    [ObservableProperty] private SortMethod _selectedSortFilter;

    [ObservableProperty] private ListSortDirection _sortDirection;

    [ObservableProperty] private IEnumerable<SortMethod> _sortFilters;

    [ObservableProperty]
    private Truck _selectedTruck;

    private SelectTruckPageViewModelAttributes _attributes;

    private readonly IServiceResolver _serviceResolver;
    private readonly IFarmObjectSortService _farmObjectSortService;
    private readonly ILog _logger;

    /// <summary>
    /// Is false when no truck is selected, because a null count compared with &gt; 0 gives false; a
    /// selected truck must also have at least one compartment and the page must be in
    /// SelectTruckAndTruckload mode.
    /// </summary>
    public bool HasCompartments => SelectedTruck?.Compartments?.Count > 0 &&
                                   _attributes.PageAction ==
                                   SelectTruckPageViewModelAction.SelectTruckAndTruckload;

    public IDataManager DataManager { get; private set; }
    public IActiveFarmObjects ActiveFarmObjects { get ; set; }

    public SelectTruckPageViewModel(ILogProvider logProvider, IUnitSettings unitSettings,
        BasePageService basePageService, IActiveFarmObjects activeFarmObjects, IFarmObjectSortService farmObjectSortService,
        IServiceResolver serviceResolver) : base(basePageService)
    {
        ActiveFarmObjects = activeFarmObjects;
        _serviceResolver = serviceResolver;
        _farmObjectSortService = farmObjectSortService;
        UnitSettings = unitSettings;
        _logger = logProvider.GetLogger<SelectTruckPageViewModel>();
        // The first filter is the default sort; SortDirection keeps its enum default, which is
        // Ascending.
        SortFilters = SortControlFilters.NameAndLastModifiedDateFilter;
        SelectedSortFilter = SortFilters.First();
        // Trucks starts as an empty list so bindings get a list, not null, before the first sort
        // finishes.
        Trucks = [];
    }

    protected override Task OnAttributesReceived(object  attributes)
    {
        // Other attribute types skip all setup and go straight to the base handler.
        if (attributes is not SelectTruckPageViewModelAttributes attr) return base.OnAttributesReceived(attributes);

        _attributes = attr;
        AllowEditing = _attributes.AllowEditing;
        // The data manager is chosen by page data type; later calls that read DataManager need
        // this to have run first.
        DataManager = _serviceResolver.GetDataManager(_attributes.PageDataType);

        // Any other action leaves ViewTruckloadsEnabled as it was.
        switch(_attributes.PageAction)
        {
            case SelectTruckPageViewModelAction.SelectTruck:
                ViewTruckloadsEnabled = true;
                break;
            case SelectTruckPageViewModelAction.SelectTruckAndTruckload:
                ViewTruckloadsEnabled = false;
                break;
            default:
                break;
        }

        // The command's CanExecute reads ViewTruckloadsEnabled, so bound controls are told to
        // check it again.
        ViewTruckloadsCommand.NotifyCanExecuteChanged();
        return base.OnAttributesReceived(attributes);
    }

    protected override async Task OnAttributesReceivedReversed(object attributes)
    {
        if (attributes is FarmOperation { OperationType: FarmOperationType.AddNew } operation)
        {
            // Union adds the new truck even if the collection does not hold it yet, and drops it
            // if it is already there, so it is not listed twice.
            await SortTrucks(new SortParameter(SelectedSortFilter, SortDirection),
                DataManager.FarmInfo.Trucks.Union([operation.Truck])).ThrowsExceptionOnMainThread();
        }

        await base.OnAttributesReceivedReversed(attributes);
    }

    public override async Task OnAppearingAsync()
    {
        // Removing the handler before adding it means a page that appears many times still has
        // only one handler and sorts once per change.
        DataManager.FarmInfo.Trucks.CollectionChanged -= Trucks_CollectionChanged;
        DataManager.FarmInfo.Trucks.CollectionChanged += Trucks_CollectionChanged;
        await SortTrucks(new SortParameter(SelectedSortFilter, SortDirection), DataManager.FarmInfo.Trucks)
            .ThrowsExceptionOnMainThread();
    }

    public override async Task OnDisappearingAsync()
    {
        // Detaching here stops a hidden page from re-sorting on collection changes.
        DataManager.FarmInfo.Trucks.CollectionChanged -= Trucks_CollectionChanged;
        await base.OnDisappearingAsync();
    }

    /// <summary>
    /// Runs only in SelectTruck mode; SelectTruckAndTruckload mode turns it off.
    /// </summary>
    [RelayCommand(CanExecute = nameof(ViewTruckloadsEnabled))]
    private async Task ViewTruckloads(Truck truck)
    {
        await NavigateAsync("TruckloadViewForTruckPage",
            new TruckloadViewForTruckPageViewModelAttributes(_attributes.PageDataType, truck));
    }

    [RelayCommand]
    private async Task AddNew()
    {
        await NavigateAsync("TruckFormPage", new TruckFormPageViewModelAttributes(_attributes.PageDataType,
            TruckFormPageViewModelAction.Add));
    }

    [RelayCommand]
    private async Task Edit(Truck truck)
    {
        // A truck that is not in the farm's collection is logged and the page goes back, so the
        // form never opens.
        if (DataManager.FarmInfo.Trucks.Contains(truck))
        {
            _logger.Info($"Edit Truck : {truck.Id}");
            await NavigateAsync("TruckFormPage", new TruckFormPageViewModelAttributes(_attributes.PageDataType,
                TruckFormPageViewModelAction.Edit, truck));
        }
        else
        {
            _logger.Warn($"Tried to edit a truck that does not exist! Truck ID : {truck.Id}");
            await NavigateBackAsync();
        }
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await NavigateBackAsync();
    }

    [RelayCommand]
    private async Task RowTapped(Truck selectTruck)
    {
        switch (_attributes.PageAction)
        {
            case SelectTruckPageViewModelAction.SelectTruckAndTruckload:
            {
                // The Load to fill comes from the attributes; without one, a tap does nothing.
                if (_attributes.LoadToEdit is not Load loadToEdit) break;

                // A truck with a ParentId is a compartment: the load gets the compartment's id,
                // and the compartment's name as both TruckName and CompartmentName, plus the
                // parent truck's name, id and truckload id.
                if (selectTruck.ParentId is not null)
                {
                    loadToEdit.TruckId = selectTruck.Id;
                    loadToEdit.TruckName = selectTruck.Name;
                    loadToEdit.CompartmentName = selectTruck.Name;
                    loadToEdit.ParentTruckName = selectTruck.ParentTruck?.Name;
                    loadToEdit.ParentTruckId = selectTruck.ParentId;
                    loadToEdit.ParentTruckloadId = selectTruck.ParentTruck?.TruckloadId;

                    await NavigateAsync("TruckloadSelectForUnloadPage",
                        new TruckloadSelectForUnloadPageViewModelAttributes(_attributes.PageDataType,
                            selectTruck,
                            loadToEdit));

                }
                else if (selectTruck.Compartments is null or { Count: 0 })
                {
                    // A top-level truck with no compartments is its own parent for naming:
                    // ParentTruckName is its name, while CompartmentName and ParentTruckId are
                    // cleared.
                    loadToEdit.TruckId = selectTruck.Id;
                    loadToEdit.TruckName = selectTruck.Name;
                    loadToEdit.CompartmentName = null;
                    loadToEdit.ParentTruckName = selectTruck.Name;
                    loadToEdit.ParentTruckId = null;

                    await NavigateAsync("TruckloadSelectForUnloadPage",
                        new TruckloadSelectForUnloadPageViewModelAttributes(_attributes.PageDataType,
                            selectTruck,
                            loadToEdit));
                }
                // A top-level truck that has compartments, and a page without a Load to edit,
                // both fall through here and do nothing.
                break;
            }
            case SelectTruckPageViewModelAction.SelectTruck:
                // Hands the tapped truck back to the calling page as the result.
                await NavigateBackAsync(selectTruck);
                break;
        }
    }

    [RelayCommand]
    private async Task ApplySort(SortParameter sortParameter)
    {
        // Re-sorts the list already shown rather than the data manager's collection.
        await SortTrucks(sortParameter, Trucks);
    }

    /// <summary>
    /// Each sort increments this counter, and a sort writes its result only if the counter still
    /// matches its own number.
    /// </summary>
    private int _sortRuns;

    private async Task SortTrucks(SortParameter sortParameter, IEnumerable<Truck> trucks)
    {
        // A null source is ignored and the current list stays.
        if (trucks == null)
        {
            return;
        }

        // Only the latest sort's list is shown: an earlier one (the sort control's first sort of the
        // still empty list) may finish after it.
        var run = Interlocked.Increment(ref _sortRuns);
        // Sorting and flag setting run off the UI thread; entries with a ParentId are compartments
        // and are filtered out, so only top-level trucks are listed.
        await Task.Run(() =>
        {
            var sorted = _farmObjectSortService.SortTrucks(trucks.Where(t => !t.ParentId.HasValue)
                , sortParameter.SortMethod, sortParameter.SortDirection).ToList();

            foreach (var t in sorted)
            {
                // Changes the shared Truck objects themselves; for example, a truck with two
                // compartments gets false in SelectTruck mode and true in SelectTruckAndTruckload
                // mode.
                t.ShowCompartments = _attributes.PageAction is SelectTruckPageViewModelAction.SelectTruckAndTruckload
                                     && t.Compartments != null
                                     && t.Compartments.Count > 0;
            }

            // Not awaited, so SortTrucks can finish before Trucks is set. If runs 1 and 2 overlap
            // and run 1 ends last, 1 != 2 and its list is dropped.
            MainThread.InvokeOnMainThreadAsync(() => { if (run == _sortRuns) Trucks = sorted; });
        });
    }

    /// <summary>
    /// Any add, remove or replace in the farm's truck collection triggers a full re-sort of that
    /// collection.
    /// </summary>
    private async void Trucks_CollectionChanged(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        await SortTrucks(new SortParameter(SelectedSortFilter, SortDirection), DataManager.FarmInfo.Trucks)
            .ThrowsExceptionOnMainThread();
    }
}
