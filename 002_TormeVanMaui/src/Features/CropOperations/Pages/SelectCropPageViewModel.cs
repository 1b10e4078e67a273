/*
 * Lists the farm's crops sorted by a chosen method and direction, returns a tapped crop to the
 * previous page, and opens the crop form to add or edit one. Navigation attributes set the editing
 * flag and resolve DataManager, which OnAppearingAsync reads, so they must arrive before the page
 * appears. While the page is shown, every change to the farm's crop collection triggers a re-sort.
 * Each sort runs off the main thread, and only the newest run's result is assigned to Crops.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Features.CropOperations.Enums;
using Velmezo.SyvofenApp.Maui.Features.CropOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using System.ComponentModel;
using System.Linq;

namespace TormeVan.Maui.Features.CropOperations.Pages
{
    public partial class SelectCropPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Kept for its PageDataType, which Edit and AddNew pass on to the crop form; it is null
        /// until matching attributes arrive.
        /// </summary>
        private SelectCropPageViewModelAttributes _attributes;
        private readonly IServiceResolver _serviceResolver;
        private readonly IFarmObjectSortService _farmObjectSortService;
        private readonly ILog _logger;

        [ObservableProperty]
        private IEnumerable<Crop> _crops;

        [ObservableProperty]
        private bool _allowEditing;

        [ObservableProperty]
        private Crop _selectedCrop;

        [ObservableProperty]
        private SortMethod _selectedSortFilter;

        [ObservableProperty]
        private ListSortDirection _selectedListSortDirection;
        [ObservableProperty]
        private IEnumerable<SortMethod> _sortFilters;
        /// <summary>
        /// Resolved from the attributes' page data type; every sort source below reads
        /// DataManager.FarmInfo.Crops.
        /// </summary>
        public IDataManager DataManager { get; private set; }

        public SelectCropPageViewModel(IServiceResolver serviceResolver, IFarmObjectSortService farmObjectSortService, ILogProvider logProvider, BasePageService basePageService) : base(basePageService)
        {
            _serviceResolver = serviceResolver;
            _farmObjectSortService = farmObjectSortService;
            _logger = logProvider.GetLogger<SelectCropPageViewModel>();

            // Crops starts as an empty array rather than null, so bindings have a list before the
            // first sort; the default sort is the first filter offered.
            SortFilters = SortControlFilters.NameAndLastModifiedDateFilter;
            SelectedSortFilter = SortFilters.First();
            Crops = Array.Empty<Crop>();
        }

        protected override Task OnAttributesReceived(object attributes)
        {
            // Other attribute objects change no state here and go straight to the base class.
            if (attributes is not SelectCropPageViewModelAttributes viewModelAttributes)
                return base.OnAttributesReceived(attributes);

            _attributes = viewModelAttributes;
            AllowEditing = viewModelAttributes.AllowEditing;
            DataManager = _serviceResolver.GetDataManager(viewModelAttributes.PageDataType);

            return base.OnAttributesReceived(attributes);
        }
        protected override async Task OnAttributesReceivedReversed(object attributes)
        {
            // Only an Add result from the form triggers a re-sort. Union keeps the new crop in the
            // list whether or not the farm's collection already holds it, and keeps it once if it
            // does.
            if (attributes is FarmOperation farmOperation && farmOperation.OperationType == FarmOperationType.Add)
            {
                await SortCrops(new SortParameter(SelectedSortFilter, SelectedListSortDirection), DataManager.FarmInfo.Crops.Union(new[] { farmOperation.Crop }));
            }

            await base.OnAttributesReceivedReversed(attributes);
        }
        public override async Task OnAppearingAsync()
        {
            // Detaching before attaching keeps a page that appears several times from holding two
            // handlers, which would run two sorts per change.
            DataManager.FarmInfo.Crops.CollectionChanged -= Crops_CollectionChanged;
            DataManager.FarmInfo.Crops.CollectionChanged += Crops_CollectionChanged;
            await SortCrops(new SortParameter(SelectedSortFilter, SelectedListSortDirection), DataManager.FarmInfo.Crops);
            await base.OnAppearingAsync();
        }
        public override Task OnDisappearingAsync()
        {
            // Detached while hidden, so collection changes don't re-sort an off-screen list.
            DataManager.FarmInfo.Crops.CollectionChanged -= Crops_CollectionChanged;
            return base.OnDisappearingAsync();
        }

        [RelayCommand]
        private async Task Edit(object e)
        {
            if (e is Crop crop)
            {
                var shouldEdit = DataManager.FarmInfo.Crops.Contains(crop); // make sure the crop hasnt been deleted before editing

                if (shouldEdit)
                {
                    SelectedCrop = crop;
                    _logger.Info($"Edit Crop : {crop.Id}");

                    await NavigateAsync("CropFormPage", new CropFormPageViewModelAttributes(_attributes.PageDataType, CropFormPageAction.Edit, SelectedCrop));
                }
                else
                {
                    // A crop that is no longer in the farm's collection is not opened; the page
                    // goes back with a null result instead.
                    _logger.Warn($"tried to edit a crop that does not exist! Crop ID : {crop.Id}");
                    await NavigateBackAsync(null, false);
                }
            }
        }

        [RelayCommand]
        private async Task AddNew()
        {
            await NavigateAsync("CropFormPage", new CropFormPageViewModelAttributes(_attributes.PageDataType, CropFormPageAction.Add, null));
        }
        [RelayCommand]
        private async Task RowTapped(Crop selectedCrop)
        {
            // The tapped crop is handed back to the previous page as this page's result.
            await NavigateBackAsync(selectedCrop, false);
        }

        [RelayCommand]
        private async Task Sort(SortParameter sortParameter)
        {
            // Re-sorts the list already shown, not the farm's full collection.
            await SortCrops(sortParameter, Crops);
        }

        private async void Crops_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Uses the current filter and direction, so the user's chosen order survives additions
            // and removals.
            await SortCrops(new SortParameter(SelectedSortFilter, SelectedListSortDirection), DataManager.FarmInfo.Crops);
        }

        /// <summary>
        /// Incremented once per SortCrops call so that results of older, superseded sorts can be
        /// told apart and dropped.
        /// </summary>
        private int _sortRuns;

        private async Task SortCrops(SortParameter sortParameter, IEnumerable<Crop> crops)
        {
            // Only the latest sort's list is shown: an earlier one (the sort control's first sort of
            // the still empty list) may finish after it.
            var run = Interlocked.Increment(ref _sortRuns);
            // The sort runs on the thread pool; the bound Crops property is only written back on
            // the main thread.
            await Task.Run(() =>
            {
                var sorted = _farmObjectSortService.SortCrops(crops, sortParameter.SortMethod, sortParameter.SortDirection);
                // Example: runs 1 and 2 start, and run 2 finishes first and shows its list; when
                // run 1 finishes, 1 != _sortRuns (2), so its older list is discarded.
                MainThread.InvokeOnMainThreadAsync(() => { if (run == _sortRuns) Crops = sorted; });
            });
        }
    }
}
