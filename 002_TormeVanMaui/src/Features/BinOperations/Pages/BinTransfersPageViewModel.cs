/*
 * Drives a page that lists bin transfers, either every viewable transfer or only those touching
 * one bin, and lets the user filter, sort, add or edit them. Navigation attributes arrive first
 * through OnAttributesReceived, which picks the data manager and the selected bin and enables the
 * filter control for current data or the sort control for archived data. OnAppearingAsync then
 * rebuilds the list on a background task. UpdateTransferList fills _selectedBinTransfers as the
 * working set, and the sort path or the filter path derives FilteredBinTransfers from it. Add and
 * Edit navigate to the form page with the same page data type.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransfersPageViewModel : BasePageViewModel
{
    [ObservableProperty, NotNull] private IUnitSettings _unitSettings;
    [ObservableProperty] private bool _useFilterControl;
    [ObservableProperty, NotNull] private IEnumerable<BinTransfer> _filteredBinTransfers;
    [ObservableProperty] private BinTransferFilterMode _selectedBinTransferFilterMode;
    [ObservableProperty] private bool _useSortControl;
    private const BinTransferFilterMode DefaultFilterMode = BinTransferFilterMode.ALL_TRANSFERS;
    [ObservableProperty] private SortMethod _selectedFilter;
    [ObservableProperty] private ListSortDirection _sortDirection;
    [ObservableProperty, NotNull] private IEnumerable<SortMethod> _sortFilters;
    [ObservableProperty, NotNull] private Bin _selectedBin;
    /// <summary>
    /// Working set before filtering or sorting; it starts as an empty array, so filtering before
    /// the first update yields an empty list.
    /// </summary>
    private IEnumerable<BinTransfer> _selectedBinTransfers;

    private BinTransfersPageViewModelAttributes _pageData;
    private bool _showAllTransfers;
    private ILog _logger;
    private IUserDialogs _userDialogs;
    private readonly IServiceResolver _serviceResolver;
    private readonly IFarmObjectSortService _farmObjectSortService;
    private IDataManager _dataManager;

    public BinTransfersPageViewModel(
        ILogProvider logprovider,
        IUserDialogs userDialogs,
        IServiceResolver serviceResolver,
        IFarmObjectSortService farmObjectSortService,
        IUnitSettings unitSettings,
        BasePageService basePageService) : base(basePageService)
    {
        _logger = logprovider.GetLogger<BinTransfersPageViewModel>();
        _userDialogs = userDialogs;
        _serviceResolver = serviceResolver;
        _farmObjectSortService = farmObjectSortService;

        UnitSettings = unitSettings;

        _selectedBinTransfers = Array.Empty<BinTransfer>();
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        // The reset to ALL_TRANSFERS runs before the type check, so it happens even when the
        // attributes are not the expected type.
        SelectedBinTransferFilterMode = DefaultFilterMode;

        // For any other attribute type, _pageData, _dataManager and the selected bin keep whatever
        // values they already had.
        if (attributes is not BinTransfersPageViewModelAttributes data)
        {
            return base.OnAttributesReceived(attributes);
        }

        _pageData = data;
        SelectedBin = data.SelectedBin;
        _showAllTransfers = data.ShowAllTransfers;
        _dataManager = _serviceResolver.GetDataManager(data.PageDataType);

        // Current enables only filtering and Archive enables only sorting; any other data type
        // enables neither, and UpdateTransferList then takes the filter path.
        UseFilterControl = data.PageDataType == PageDataType.Current;
        UseSortControl = data.PageDataType == PageDataType.Archive;

        SortFilters = SortControlFilters.BinTransfersFilters;
        // First() needs BinTransfersFilters to hold at least one entry.
        SelectedFilter = SortControlFilters.BinTransfersFilters.First();
        SortDirection = ListSortDirection.Ascending;

        return base.OnAttributesReceived(attributes);
    }

    public override Task OnAppearingAsync()
    {
        // The refresh is started on a pool thread and not awaited, so base appearing logic
        // continues while the list loads; ThrowsExceptionOnMainThread routes any failure to the
        // main thread.
        Task.Run(async () =>
        {
            await UpdateTransferList();
        }).ThrowsExceptionOnMainThread();
        return base.OnAppearingAsync();
    }

    [RelayCommand]
    private async Task SortChanged(SortParameter sortParameter)
    {
        await SortBinTransfers(sortParameter);
    }

    [RelayCommand]
    private async Task SelectFilterMode()
    {
        await Task.Run(() =>
        {
            var config = new ActionSheetConfig
            {
                Title = ResourceStrings.SelectFilter,
                Cancel = new(ResourceStrings.Cancel),
                Options = ((BinTransferFilterMode[])Enum.GetValues(typeof(BinTransferFilterMode))).Select(mode => new ActionSheetOption(mode.ToString(), () =>
                {
                    FilterTransferListBy(mode);
                })).ToList(),
            };

            _userDialogs.ActionSheet(config);
        }).ThrowsExceptionOnMainThread();
    }

    [RelayCommand]
    private async Task Edit(object e)
    {
        if (e is BinTransfer transfer)
        {
            // A transfer still shown in the list may have been removed from the data manager; that
            // stale case logs a warning and navigates back instead of opening the form.
            if (_dataManager.Transfers.Contains(transfer))
            {
                // Relinks the transfer to the current FarmInfo objects before the form receives
                // it.
                transfer.UpdateFarmObjectReferences(_dataManager.FarmInfo);
                _logger.Info("Edit BinTransfer : " + transfer.Id);
                await NavigateAsync(nameof(BinTransfersFormPage), new BinTransfersFormPageViewModelAttributes(_pageData.PageDataType, binTransfer: transfer));
            }
            else
            {
                _logger.Warn($"Tried to edit a bin transfer that does not exist anymore! BinTransfer ID: {transfer.Id}");
                await NavigateBackAsync();
            }
        }
    }

    [RelayCommand]
    private async Task Add()
    {
        await NavigateAsync(nameof(BinTransfersFormPage), new BinTransfersFormPageViewModelAttributes(_pageData.PageDataType, SelectedBin));
    }

    public async Task UpdateTransferList()
    {
        // find all transfers referencing bin
        if (_showAllTransfers)
        {
            // Show-all mode skips DetermineTransferTypeFromSelectedBin, so each TransferType keeps
            // its stored value.
            _selectedBinTransfers = _dataManager.ViewableTransfers;
        }
        else if (SelectedBin != null)
        {
            _selectedBinTransfers = GetTransferListRelatingToBin(SelectedBin);
            // Recomputes each transfer's type relative to the selected bin, changing the transfer
            // objects themselves; the GROWERS and JACK_LEG filters read this TransferType.
            foreach (var transfer in _selectedBinTransfers)
            {
                transfer.DetermineTransferTypeFromSelectedBin(SelectedBin);
            }
        }
        else
        {
            _selectedBinTransfers = new List<BinTransfer>();
        }

        // Archive pages reapply the current sort method and direction; other pages reapply the
        // current filter mode.
        if (UseSortControl)
        {
            await SortBinTransfers(new SortParameter(SelectedFilter, SortDirection));
        }
        else
        {
            FilterTransferListBy(SelectedBinTransferFilterMode);
        }
    }

    private async Task SortBinTransfers(SortParameter sortParameter)
    {
        await Task.Run(() =>
        {
            FilteredBinTransfers = _farmObjectSortService.SortBinTransfers(_selectedBinTransfers, sortParameter.SortMethod, sortParameter.SortDirection);
        }).ThrowsExceptionOnMainThread();
    }

    private void FilterTransferListBy(BinTransferFilterMode mode)
    {
        SelectedBinTransferFilterMode = mode;
        FilteredBinTransfers = GetFilteredTransferList(mode);
    }

    /// <summary>
    /// Filters the tranfser list by the mode.
    /// 
    /// Defaults to showing All transfers with the transferype set to top.
    /// </summary>
    private IEnumerable<BinTransfer> GetFilteredTransferList(BinTransferFilterMode mode)
    {
        // ALL_TRANSFERS and any mode without a case leave the working set unchanged.
        var allTransfers = _selectedBinTransfers;
        switch (mode)
        {
            case BinTransferFilterMode.GROWERS:
                allTransfers = allTransfers.Where(transfer => transfer.TransferType.Equals(BinTransferType.GROWER));
                break;
            case BinTransferFilterMode.JACK_LEG:
                allTransfers = allTransfers.Where(transfer => transfer.TransferType.Equals(BinTransferType.JACK_LEG));
                break;
        }

        // Every filter result goes through the sort service with SortMethod.None, descending.
        // Example: GROWERS over three transfers where one has type GROWER returns that one
        // transfer.
        return _farmObjectSortService.SortBinTransfers(allTransfers, SortMethod.None, ListSortDirection.Descending);
    }

    /// <summary>
    /// Gets a filtered list of transfers coming from our viewable transfers list.
    /// </summary>
    private IEnumerable<BinTransfer> GetTransferListRelatingToBin(Bin selectedBin)
    {       
        // ToList materialises the matches once, so the loop in UpdateTransferList changes the same
        // objects that later filters read. A transfer whose source and destination are both the
        // bin appears only once.
        return _dataManager.ViewableTransfers.Where(t => t.Source.Id.Equals(selectedBin.Id) || t.Destination.Id.Equals(selectedBin.Id)).ToList();
    }
}
