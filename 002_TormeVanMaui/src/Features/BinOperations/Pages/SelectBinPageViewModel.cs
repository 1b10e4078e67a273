/*
 * Backs a bin list page that either shows bins for viewing and editing or lets the user pick one
 * for a transfer. Attributes received on navigation set the selection mode, the permission and the
 * data manager; without them the page falls back to current data in view mode with editing
 * allowed. Arrival, appearing, a returned transfer, a sort command and a change to the farm's bin
 * collection all refresh the list through SortBins. SortBins sorts off the UI thread and publishes
 * only the latest result. A tapped row is handed back to the caller by navigating back.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.Features.BinOperations.Enums;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using TormeVan.Common;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class SelectBinPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Kept for its PageDataType, which the add and edit commands pass on.
    /// </summary>
    private SelectBinPageViewModelAttributes _attributes;

    /// <summary>
    /// Changing the mode also refreshes ShowOutSelection, which decides whether SortBins puts the
    /// farm's OutBin first.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowOutSelection))]
    private TransferSelection _transferSelection;

    /// <summary>
    /// AllowEditing follows from this and is the CanExecute check for the add, edit and view
    /// transfers commands.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AllowEditing))]
    private FarmInfoActionPermission _permission;

    [ObservableProperty]
    private SortMethod _selectedSortFilter;

    /// <summary>
    /// Starts at the enum's default, Ascending, because the constructor never sets it.
    /// </summary>
    [ObservableProperty]
    private ListSortDirection _selectedSortDirection;

    [ObservableProperty]
    private IEnumerable<SortMethod> _sortFilters;

    [ObservableProperty]
    private IUnitSettings _unitSettings;

    [ObservableProperty]
    private List<Bin> _bins;

    private readonly IServiceResolver _serviceResolver;
    private readonly IFarmObjectSortService _farmObjectSortService;
    private readonly global::Common.Logging.ILog _logger;

    public bool AllowEditing => Permission == FarmInfoActionPermission.Allow;

    public bool ShowOutSelection => TransferSelection != TransferSelection.None;
    public IDataManager DataManager { get; private set; }

    public SelectBinPageViewModel(global::Common.Tools.ILogProvider logProvider, BasePageService basePageService, IServiceResolver serviceResolver, IFarmObjectSortService farmObjectSortService, IUnitSettings unitSettings)
    : base(basePageService)
    {
        _logger = logProvider.GetLogger<SelectBinPageViewModel>();

        _serviceResolver = serviceResolver;
        _farmObjectSortService = farmObjectSortService;
        UnitSettings = unitSettings;
        // The first filter of this set is the starting sort method, and Bins starts empty so
        // bindings have a list before any sort runs.
        SortFilters = SortControlFilters.NameAndLastModifiedDateFilter;
        SelectedSortFilter = SortFilters.First();
        Bins = [];
    }

    protected override async Task OnAttributesReceived(object attributes)
    {
        if (attributes is SelectBinPageViewModelAttributes selectBinPageViewModelAttributes)
        {
            _attributes = selectBinPageViewModelAttributes;
            TransferSelection = selectBinPageViewModelAttributes.TransferSelection;
            Permission = selectBinPageViewModelAttributes.Permission;
            // Every later method dereferences DataManager, so both branches set it.
            DataManager = _serviceResolver.GetDataManager(selectBinPageViewModelAttributes.PageDataType);
            await SortBins(new(SelectedSortFilter, SelectedSortDirection), DataManager.FarmInfo.Bins);
        }
        else
        {
            // Without attributes the page runs in view mode over the current data with editing allowed.
            TransferSelection = TransferSelection.None;
            Permission = FarmInfoActionPermission.Allow;
            _attributes = new(PageDataType.Current, Permission, TransferSelection);
            // This branch runs no sort; the list is filled by OnAppearingAsync or by a collection
            // change.
            DataManager = _serviceResolver.GetDataManager(PageDataType.Current);
        }

        await base.OnAttributesReceived(attributes);
    }

    protected override async Task OnAttributesReceivedReversed(object attributes)
    {
        if (attributes is FarmOperation op)
        {
            if (op.OperationType == FarmOperationType.TransferAdd)
            {
                // The bin from a transfer add may not be in the farm's collection yet, so it is
                // joined in; Union drops it if it is already there, judged by the type's equality.
                await SortBins(new(SelectedSortFilter, SelectedSortDirection), DataManager.FarmInfo.Bins.Union([op.Bin]));
            }
        }
        await base.OnAttributesReceivedReversed(attributes);
    }

    public override async Task OnAppearingAsync()
    {
        // Detaching before attaching keeps a single subscription however often the page appears;
        // OnDisappearingAsync detaches it again.
        DataManager.FarmInfo.Bins.CollectionChanged -= Bins_CollectionChanged;
        DataManager.FarmInfo.Bins.CollectionChanged += Bins_CollectionChanged;

        await SortBins(new(SelectedSortFilter, SelectedSortDirection), DataManager.FarmInfo.Bins);

        await base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        DataManager.FarmInfo.Bins.CollectionChanged -= Bins_CollectionChanged;
        return base.OnDisappearingAsync();
    }

    [RelayCommand(CanExecute = nameof(AllowEditing))]
    private async Task AddNew()
    {
        await NavigateAsync(nameof(BinFormPage),
            new BinFormPageViewModelAttributes(_attributes.PageDataType, AddBinPageViewModelAction.Add));
    }

    [RelayCommand(CanExecute = nameof(AllowEditing))]
    private async Task Edit(object e)
    {
        if (e is Bin bin)
        {
            // A bin missing from the farm's collection is not edited; the page logs a warning and
            // goes back instead.
            if (DataManager.FarmInfo.Bins.Contains(e))
            {
                _logger.Info($"Edit Bin : {bin.Id}");
                await NavigateAsync(nameof(BinFormPage),
                    new BinFormPageViewModelAttributes(_attributes.PageDataType, AddBinPageViewModelAction.Edit, bin));
            }
            else
            {
                _logger.Warn($"Tried to edit a bin that does not exist! Bin ID: {bin.Id}");
                await NavigateBackAsync();
            }
        }
    }

    [RelayCommand]
    private async Task RowTapped(Bin bin)
    {
        // View Mode
        if (TransferSelection == TransferSelection.None)
        {
            // The caller gets the bare Bin in view mode and a TransferBinSelect carrying the mode
            // in select mode, so it can tell the two cases apart.
            await NavigateBackAsync(bin);
        }
        // Select Mode
        else
        {
            TransferBinSelect transferBinSelect = new()
            {
                SelectedBin = bin,
                SelectMode = TransferSelection
            };
            await NavigateBackAsync(transferBinSelect);
        }
    }

    [RelayCommand]
    private async Task ApplySort(SortParameter sortParameter)
    {
        // Re-sorts the list on screen. When selecting, its OutBin is left out here, as SortBins
        // prepends it again.
        await SortBins(sortParameter, ShowOutSelection ? Bins.Where(b => b != DataManager.FarmInfo.OutBin) : Bins);
    }

    [RelayCommand(CanExecute = nameof(AllowEditing))]
    private async Task ViewTransfersPressed(object e)
    {
        if (e is Bin bin)
        {
            // Always opens the current data for this bin; showAllTransfers stays false, which the
            // attributes constructor requires when a bin is given.
            await NavigateAsync("BinTransfersPage", new BinTransfersPageViewModelAttributes(PageDataType.Current, bin));
        }
    }

    private async void Bins_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Any change to the farm's bin collection re-sorts the full collection with the current
        // settings, not just the bins on screen.
        await SortBins(new(SelectedSortFilter, SelectedSortDirection), DataManager.FarmInfo.Bins);
    }

    /// <summary>
    /// Counts SortBins calls. If calls 1 and 2 overlap and call 1 finishes last, its run value 1 no
    /// longer equals _sortRuns 2, so its list is dropped.
    /// </summary>
    private int _sortRuns;

    private async Task SortBins(SortParameter sortParameter, IEnumerable<Bin> bins)
    {
        // Only the latest sort's list is shown: an earlier one (the sort control's first sort of the
        // still empty list) may finish after it.
        var run = Interlocked.Increment(ref _sortRuns);
        await Task.Run(() =>
        {
            // In select mode the farm's OutBin goes first, ahead of whatever bin the sort order
            // would put there.
            var sorted = ShowOutSelection
                ? _farmObjectSortService.SortBins(bins, sortParameter.SortMethod, sortParameter.SortDirection).Prepend(DataManager.FarmInfo.OutBin).ToList()
                : _farmObjectSortService.SortBins(bins, sortParameter.SortMethod, sortParameter.SortDirection).ToList();

            // Bins is replaced on the main thread because the view binds to it. This call isn't
            // awaited, so SortBins can return before Bins changes.
            MainThread.InvokeOnMainThreadAsync(() => { if (run == _sortRuns) Bins = sorted; });
        });
    }
}
