/*
 * Shows one archive's fields, trucks and bins in three tabs, each sorted by its own sort
 * parameter. The archive arrives through navigation attributes, and OnAppearingAsync rebuilds all
 * three lists from it and returns to the Fields tab. The Current* properties give the active tab's
 * list, sort options and sort state, and the NotifyPropertyChangedFor attributes re-raise them
 * whenever the tab, a list or a sort parameter changes. Applying a sort replaces only the active
 * tab's parameter and rebuilds that tab's list. A farm filter handed back from the filter page
 * narrows only the fields list.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.DataModels;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Features.Archive.Enums;
using TormeVan.Maui.Features.Archive.Models;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchivePageViewModel : BasePageViewModel
{
    /// <summary>
    /// Like the other Current* getters, this switches on CurrentTab; a tab value outside the three
    /// cases gives an empty sequence rather than null.
    /// </summary>
    public IEnumerable<SortMethod> CurrentSortOptions
    {
        get
        {
            return CurrentTab switch
            {
                WeightsArchiveTabEnum.Fields => FieldsSortFilterOptions,
                WeightsArchiveTabEnum.Trucks => TrucksSortFilterOptions,
                WeightsArchiveTabEnum.Bins => BinsSortFilterOptions,
                _ => Array.Empty<SortMethod>()
            };
        }
    }

    /// <summary>
    /// Typed as object so one binding can show fields, trucks or bins depending on the tab.
    /// </summary>
    public IEnumerable<object> CurrentList
    {
        get
        {
            return CurrentTab switch
            {
                WeightsArchiveTabEnum.Fields => FieldsList,
                WeightsArchiveTabEnum.Trucks => TrucksList,
                WeightsArchiveTabEnum.Bins => BinsList,
                _ => Array.Empty<object>()
            };
        }
    }

    /// <summary>
    /// A tab outside the three cases gives the enum's default value.
    /// </summary>
    public SortMethod CurrentSortFilter
    {
        get
        {
            return CurrentTab switch
            {
                WeightsArchiveTabEnum.Fields => FieldsSortParameter.SortMethod,
                WeightsArchiveTabEnum.Trucks => TrucksSortParameter.SortMethod,
                WeightsArchiveTabEnum.Bins => BinsSortParameter.SortMethod,
                _ => default
            };
        }
    }

    public ListSortDirection CurrentSortDirection
    {
        get
        {
            return CurrentTab switch
            {
                WeightsArchiveTabEnum.Fields => FieldsSortParameter.SortDirection,
                WeightsArchiveTabEnum.Trucks => TrucksSortParameter.SortDirection,
                WeightsArchiveTabEnum.Bins => BinsSortParameter.SortDirection,
                _ => ListSortDirection.Ascending
            };
        }
    }

    /// <summary>
    /// Each per-tab sort parameter re-raises CurrentSortFilter and CurrentSortDirection, even when
    /// another tab is active; the getters still read the active tab's parameter.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    private SortParameter _trucksSortParameter;
    
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    private SortParameter _binsSortParameter;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    private SortParameter _fieldsSortParameter;

    [ObservableProperty]
    private IEnumerable<SortMethod> _fieldsSortFilterOptions;
    
    [ObservableProperty]
    private IEnumerable<SortMethod> _trucksSortFilterOptions;

    [ObservableProperty]
    private IEnumerable<SortMethod> _binsSortFilterOptions;

    /// <summary>
    /// Changing the tab re-raises all four Current* properties, so the list, options and sort state
    /// switch together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    [NotifyPropertyChangedFor(nameof(CurrentSortOptions))]
    [NotifyPropertyChangedFor(nameof(CurrentList))]
    private WeightsArchiveTabEnum _currentTab;
    
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentList))]
    private IEnumerable<Field> _fieldsList;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentList))]
    private IEnumerable<Truck> _trucksList;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentList))]
    private IEnumerable<Bin> _binsList;

    [ObservableProperty]
    private IUnitSettings _unitSettings;

    [ObservableProperty]
    private ListSortDirection _sortDirection;
    
    [ObservableProperty]
    private SortMethod _selectedSortFilter;

    private WeightsArchivePageViewModelAttributes _attributes;
    /// <summary>
    /// Starts as an empty filter and is replaced when a FarmInfoFilter comes back through
    /// OnAttributesReceivedReversed.
    /// </summary>
    private FarmInfoFilter _clientFarmFilter = new FarmInfoFilter();
    private readonly IFarmObjectFilterService _farmObjectFilterService;
    private readonly IFarmObjectSortService _farmObjectSortService;
    private readonly IArchiveDataManager _dataManager;

    public WeightsArchivePageViewModel(IFarmObjectFilterService farmObjectFilterService,
        IFarmObjectSortService farmObjectSortService,
        IUnitSettings unitSettings,
        IArchiveDataManager dataManager,
        BasePageService basePageService) : base(basePageService)
    {
        UnitSettings = unitSettings;
        // Trucks and bins share one option set, while fields have their own weight-based set.
        FieldsSortFilterOptions = SortControlFilters.FieldWeightFilters;
        TrucksSortFilterOptions = SortControlFilters.NameAndLastModifiedDateFilter;
        BinsSortFilterOptions = SortControlFilters.NameAndLastModifiedDateFilter;
        // Each tab starts on its first sort option, ascending. The options must be assigned first
        // because First() reads them, and it throws on an empty set.
        FieldsSortParameter = new SortParameter(FieldsSortFilterOptions.First(), ListSortDirection.Ascending);
        TrucksSortParameter = new SortParameter(TrucksSortFilterOptions.First(), ListSortDirection.Ascending);
        BinsSortParameter = new SortParameter(BinsSortFilterOptions.First(), ListSortDirection.Ascending);
        _farmObjectFilterService = farmObjectFilterService;
        _farmObjectSortService = farmObjectSortService; 
        _dataManager = dataManager;
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        // Other attribute types go to the base class without being stored, so _attributes keeps
        // its earlier value, which is null at first.
        if (attributes is not WeightsArchivePageViewModelAttributes attribute) 
            return base.OnAttributesReceived(attributes);
       
        _attributes = attribute;
       
        return base.OnAttributesReceived(attributes);
    }

    protected override Task OnAttributesReceivedReversed(object attributes)
    {
        // Only a FarmInfoFilter is handled here, and it reaches only the fields list; trucks and
        // bins are never filtered.
        if (attributes is FarmInfoFilter filter)
        {
            _clientFarmFilter = filter;
            UpdateFieldsList();
        }
            
        return base.OnAttributesReceivedReversed(attributes);
    }

    public override Task OnAppearingAsync()
    {
        UpdateFieldsList();
        UpdateTrucksList();
        UpdateBinsList();
        // The lists are built before the tab is set. Each list assignment raises CurrentList, so
        // the view refreshes even when the tab is already Fields.
        CurrentTab = WeightsArchiveTabEnum.Fields;
        return base.OnAppearingAsync();
    }

    [RelayCommand]
    private void FieldsTabSelected() => CurrentTab = WeightsArchiveTabEnum.Fields;
    
    [RelayCommand]
    private void TrucksTabSelected() => CurrentTab = WeightsArchiveTabEnum.Trucks;
    
    [RelayCommand]
    private void BinsTabSelected() => CurrentTab = WeightsArchiveTabEnum.Bins;

    [RelayCommand]
    private void ApplySortPressed(SortParameter sortParameter)
    {
        if (_dataManager == null) return;
        // Accumulated weights are refreshed before any list is rebuilt, whichever tab is active.
        _dataManager.UpdateAccumulatedWeights();

        switch (CurrentTab)
        {
            case WeightsArchiveTabEnum.Fields:
                // A new SortParameter is built from the incoming one rather than storing the same
                // instance.
                FieldsSortParameter = new SortParameter(sortParameter.SortMethod, sortParameter.SortDirection);
                UpdateFieldsList();
                break;
            
            case WeightsArchiveTabEnum.Trucks:
                TrucksSortParameter = new SortParameter(sortParameter.SortMethod, sortParameter.SortDirection);
                UpdateTrucksList();
                break;
            
            case WeightsArchiveTabEnum.Bins:
                BinsSortParameter = new SortParameter(sortParameter.SortMethod, sortParameter.SortDirection);
                UpdateBinsList();
                break;
        }
    }

    [RelayCommand]
    private async Task NavigateToFilterPage()
    {
        // Passes the archive's farm info and the current filter, so the filter page opens with the
        // filter already in use.
        await NavigateAsync("WeightsArchiveFilterPage", 
            new WeightsArchiveFilterPageViewModelAttributes(_attributes.Archive.Data.FarmInfo, 
                _clientFarmFilter, 
                FilterType.Weights));
    }

    private void UpdateFieldsList()
    {
        // Before attributes arrive, the list keeps its current value and is not cleared.
        if (_attributes == null) return;
        
        var fieldWeights = _attributes.Archive.Data.FarmInfo.Fields;
        // Fields are filtered first, then the filtered result is sorted with the fields tab's
        // parameter.
        var filteredList = _farmObjectFilterService.FilterFields(fieldWeights, _clientFarmFilter);
        
        FieldsList = _farmObjectSortService.SortFields(filteredList, FieldsSortParameter.SortMethod, FieldsSortParameter.SortDirection);
    }

    private void UpdateTrucksList()
    {
        if (_attributes == null) return;

        var trucks = _attributes.Archive.Data.FarmInfo.Trucks;
        // Trucks are sorted straight from the archive without filtering.
        TrucksList = _farmObjectSortService.SortTrucks(trucks, TrucksSortParameter.SortMethod, TrucksSortParameter.SortDirection);
    }

    private void UpdateBinsList()
    {
        if (_attributes == null) return;
        
        var bins = _attributes.Archive.Data.FarmInfo.Bins;
        // Bins, like trucks, are only sorted and never filtered.
        BinsList = _farmObjectSortService.SortBins(bins, BinsSortParameter.SortMethod, BinsSortParameter.SortDirection);
    }
}
