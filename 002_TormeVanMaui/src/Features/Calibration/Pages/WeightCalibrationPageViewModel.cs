/*
 * Drives a weight-calibration screen. It lists loads that have a nonzero calibration factor,
 * either one by one or grouped into truckloads. It lets the user pick loads to derive an
 * uncertified weight, take a certified weight and a factor from prompts, and send a calibration
 * through MerlinSettingsParameter. OnAttributesReceived must run before any list refresh, because
 * it supplies the DataManager, the filter attributes and the operation queuer that the refreshes
 * and AdjustUnload use. OnAppearingAsync attaches four event handlers that OnDisappearingAsync
 * detaches, and it rebuilds the list for the saved grouping mode. Every refresh filters and sorts,
 * then rewrites ViewableUnloads or ViewableTruckloads in place, and paging slices the active list
 * into pages of 15.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.UefOperations;
using TormeVan.Parameters.Merlin;
using Common.Logging;
using Common.Tools;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.Calibration.Pages
{
        public partial class WeightCalibrationPageViewModel : BasePageViewModel
        {
            /// <summary>
            /// Page index into the active list, starting at 1. Changing it re-queries the paging
            /// commands and re-announces the page text and both paged slices. Setting it to its
            /// current value raises nothing, which is why the sort and refresh methods raise the
            /// paged properties themselves.
            /// </summary>
            [ObservableProperty]
            [NotifyCanExecuteChangedFor(nameof(GoToNextPageCommand))]
            [NotifyCanExecuteChangedFor(nameof(GoToPreviousPageCommand))]
            [NotifyPropertyChangedFor(nameof(IsNotFirstPage))]
            [NotifyCanExecuteChangedFor(nameof(GoToFirstPageCommand))]
            [NotifyPropertyChangedFor(nameof(IsNotLastPage))]
            [NotifyCanExecuteChangedFor(nameof(GoToLastPageCommand))]
            [NotifyPropertyChangedFor(nameof(NumberOfPages))]
            [NotifyPropertyChangedFor(nameof(NumberOfPagesText))]
            [NotifyPropertyChangedFor(nameof(PagedViewableUnloads))]
            [NotifyPropertyChangedFor(nameof(PagedViewableTruckloads))]
            private int _currentPageNumber;
            /// <summary>
            /// Reads and writes UnloadSortDirection in the saved properties instead of a field, and
            /// an unchanged value returns early without notifying. A new direction does not re-sort
            /// anything by itself. It takes effect on the next refresh, which builds its
            /// SortParameter from this value.
            /// </summary>
            public System.ComponentModel.ListSortDirection SortDirection
            {
                get => _savedProperties.UnloadSortDirection;
                set
                {
                    if (_savedProperties.UnloadSortDirection == value)
                        return;
                    _savedProperties.UnloadSortDirection = value;
                    OnPropertyChanged(nameof(SortDirection));
                }
            }
            
            /// <summary>
            /// Sort method passed, together with SortDirection, to the sort service on each
            /// refresh. The constructor preselects the first entry of the unload filters.
            /// </summary>
            [ObservableProperty]
            private SortMethod _selectedSortFilter;

            [ObservableProperty]
            private IEnumerable<SortMethod> _sortFilters;

            /// <summary>
            /// Flat list shown when loads are not grouped. ApplySort clears and refills it in
            /// place, so the same instance stays bound and each refresh must raise its change
            /// notification by hand.
            /// </summary>
            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(PagedViewableUnloads))]
            [NotifyPropertyChangedFor(nameof(NumberOfPages))]
            [NotifyPropertyChangedFor(nameof(NumberOfPagesText))]
            private List<ILoad>? _viewableUnloads;

            /// <summary>
            /// Slice for the current page: page 3 skips 30 items and takes items 31 to 45, and a
            /// page past the end yields an empty list.
            /// </summary>
            public List<ILoad> PagedViewableUnloads =>
                ViewableUnloads
                    .Skip((CurrentPageNumber - 1) * RecordsPerPage)
                    .Take(RecordsPerPage)
                    .ToList();

            /// <summary>
            /// Grouped counterpart of ViewableUnloads, also refilled in place, holding only
            /// truckloads whose average calibration factor is nonzero.
            /// </summary>
            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(PagedViewableTruckloads))]
            [NotifyPropertyChangedFor(nameof(NumberOfPages))]
            [NotifyPropertyChangedFor(nameof(NumberOfPagesText))]
            private List<Truckload>? _viewableTruckloads;

            /// <summary>
            /// Same 15-item page slice as PagedViewableUnloads, taken from the truckload list.
            /// </summary>
            public List<Truckload> PagedViewableTruckloads =>
                ViewableTruckloads
                    .Skip((CurrentPageNumber - 1) * RecordsPerPage)
                    .Take(RecordsPerPage)
                    .ToList();

            /// <summary>
            /// Instruction pages run from 1 to this bound. The page number selects the HTML asset
            /// and the pagination text, and it limits both instruction navigation commands.
            /// </summary>
            private const int MaxInstructionPages = 4;
            [ObservableProperty]
            [NotifyCanExecuteChangedFor(nameof(GoToNextInstructionPageCommand))]
            [NotifyCanExecuteChangedFor(nameof(GoToPreviousInstructionPageCommand))]
            [NotifyPropertyChangedFor(nameof(InstructionHtmlPagePath))]
            [NotifyPropertyChangedFor(nameof(InstructionPaginationText))]
            private int _currentInstructionPage = 1;

            /// <summary>
            /// True while the instruction pages are shown. DisplayInstructionPressed sets it and
            /// AcknowledgeInstructions clears it.
            /// </summary>
            [ObservableProperty]
            private bool _displayInstructions;

            private readonly IMerlinWeightParameter _merlinWeightParameter;
            private readonly IServiceResolver _serviceResolver;
            private readonly IUserDialogs _dialogs;
            private readonly ILog _logger;
            private readonly IVelmezoSavedProperties _savedProperties;
            private readonly IFarmObjectFilterService _farmObjectFilterService;
            private readonly IFarmObjectSortService _farmObjectSortService;
            /// <summary>
            /// Its AllOperationsExecutedSuccessfully event rebuilds the list while the page is
            /// shown.
            /// </summary>
            private IPendingOperationManager? PendingOperationManager { get; set; }
            /// <summary>
            /// Chosen per page data type in OnAttributesReceived. AdjustUnload queues its Modify
            /// operations through it.
            /// </summary>
            private IPendingOperationQueuer? _pendingOperationQueuer;
            /// <summary>
            /// Also chosen per page data type in OnAttributesReceived. It supplies the unloads and
            /// farm info that each refresh filters.
            /// </summary>
            private IDataManager? DataManager { get; set; }

            /// <summary>
            /// Items selected in the view, held as objects and cast to Load or Truckload where they
            /// are used. Each is replaced by an empty list whenever the selection must be dropped.
            /// </summary>
            [ObservableProperty]
            private List<object>? _selectedUnloads;
            [ObservableProperty]
            private List<object>? _selectedTruckloads;
            /// <summary>
            /// Load being rescaled in AdjustUnload. It stays unmodified and becomes the original
            /// entry of the queued operation.
            /// </summary>
            [ObservableProperty]
            private Load? _loadToEdit;
            /// <summary>
            /// Source of the current factor, both weights and the calibration calls. Its events are
            /// handled only while the page is shown.
            /// </summary>
            public IMerlinSettingsParameter MerlinSettingsParameter { get; set; }
            public IUnitSettings UnitSettings { get; }
            /// <summary>
            /// Weight summed from selected loads or typed in, in the selected units.
            /// OnUncertifiedWeightChanged copies each change made through the setter into
            /// MerlinSettingsParameter.
            /// </summary>
            [ObservableProperty]
            private double _uncertifiedWeight;
            /// <summary>
            /// Set after a calibration is sent and cleared by a new known weight, factor,
            /// calculated weight or reset, so Calibrate cannot run twice on the same inputs.
            /// </summary>
            [ObservableProperty]
            [NotifyCanExecuteChangedFor(nameof(CalibrateCommand))]
            [NotifyPropertyChangedFor(nameof(CanCalibrate))]
            private bool _calibrated;

            /// <summary>
            /// Page size used by both paged slices and by NumberOfPages.
            /// </summary>
            private const int RecordsPerPage = 15;
            /// <summary>
            /// Inclusive bounds for both the known and the uncertified weight, so zero is accepted.
            /// </summary>
            private const int MinCalibrationWeight = 0;
            private const int MaxCalibrationWeight = 10000000;
            /// <summary>
            /// Inclusive bounds for a typed calibration factor. The same values are shown in the
            /// error message.
            /// </summary>
            private const double MinCalibrationFactor = 0.1;
            private const double MaxCalibrationFactor = 2;

            /// <summary>
            /// Attributes received on navigation. Their ClientFarmFieldFilter narrows every
            /// refresh.
            /// </summary>
            private UnloadSelectPageViewModelAttributes? _attributes;

            /// <summary>
            /// Stores the services and starts with empty lists and selections, so the paging and
            /// selection properties have lists to read before the page appears. DataManager and the
            /// queuer stay unset until attributes arrive.
            /// </summary>
            public WeightCalibrationPageViewModel(ILogProvider logProvider, 
                IUserDialogs userDialogs, 
                IMerlinSettingsParameter merlinSettingsParameter, 
                IServiceResolver serviceResolver, 
                IVelmezoSavedProperties savedProperties, 
                IFarmObjectFilterService farmObjectFilterService,
                IFarmObjectSortService farmObjectSortService,
                IUnitSettings unitSettings,
                IMerlinWeightParameter merlinWeightParameter,
                IPendingOperationManager pendingOperationManager,
                BasePageService basePageService) : base(basePageService)
            {
                _logger = logProvider.GetLogger<WeightCalibrationPageViewModel>();
                MerlinSettingsParameter = merlinSettingsParameter;
                _dialogs = userDialogs;
                _serviceResolver = serviceResolver;
                _savedProperties = savedProperties;
                _farmObjectFilterService = farmObjectFilterService;
                _farmObjectSortService = farmObjectSortService;
                UnitSettings = unitSettings;
                PendingOperationManager = pendingOperationManager;
                ViewableUnloads = new List<ILoad>();
                ViewableTruckloads = new List<Truckload>();
                SortFilters = SortControlFilters.UnloadsFilters;
                SelectedSortFilter = SortFilters.First();
                SelectedUnloads = new List<object>();
                SelectedTruckloads = new List<object>();
                _merlinWeightParameter = merlinWeightParameter;
            }

            /// <summary>
            /// Only UnloadSelectPageViewModelAttributes are taken. Any other value leaves
            /// DataManager, the queuer and _attributes as they were and only reaches the base
            /// method.
            /// </summary>
            protected override Task OnAttributesReceived(object? attributes)
            {
                if (attributes is not UnloadSelectPageViewModelAttributes pageViewModelAttributes)
                    return base.OnAttributesReceived(attributes);
                
                DataManager = _serviceResolver.GetDataManager(pageViewModelAttributes.PageDataType);
                _attributes = pageViewModelAttributes;
                _pendingOperationQueuer = _serviceResolver.GetPendingOperationQueuer(pageViewModelAttributes.PageDataType);
                
                return base.OnAttributesReceived(attributes);
            }

            /// <summary>
            /// Handlers are attached here and detached in OnDisappearingAsync, so each appearance
            /// adds them once and a hidden page does not react to settings or queue events.
            /// </summary>
            public override Task OnAppearingAsync()
            {
                MerlinSettingsParameter.PropertyChanged += MerlinSettingsParameter_PropertyChanged;
                PendingOperationManager.AllOperationsExecutedSuccessfully += PendingOperationManagerOnAllOperationsExecutedSuccessfully;
                MerlinSettingsParameter.CalibrationFactorUpdated += MerlinSettingsParameter_CalibrationFactorUpdated;
                MerlinSettingsParameter.UncertifiedWeightUpdated += MerlinSettingsParameter_UncertifiedWeightUpdated;

                // Rebuilds the list for the saved grouping mode, then drops any selection and
                // returns to page 1.
                if (GroupUnloadsByTruckload)
                    UpdateTruckloadList();
                else
                    UpdateUnloadsList();
                
                SelectedUnloads = new List<object>();
                SelectedTruckloads = new List<object>();
                CurrentPageNumber = 1;
                
                return base.OnAppearingAsync();
            }

            /// <summary>
            /// Detaches the same four handlers attached in OnAppearingAsync. A handler left
            /// attached would keep rebuilding lists for a page that is no longer shown.
            /// </summary>
            public override Task OnDisappearingAsync()
            {
                MerlinSettingsParameter.PropertyChanged -= MerlinSettingsParameter_PropertyChanged;
                PendingOperationManager.AllOperationsExecutedSuccessfully -= PendingOperationManagerOnAllOperationsExecutedSuccessfully;
                MerlinSettingsParameter.CalibrationFactorUpdated -= MerlinSettingsParameter_CalibrationFactorUpdated;
                MerlinSettingsParameter.UncertifiedWeightUpdated -= MerlinSettingsParameter_UncertifiedWeightUpdated;

                return base.OnDisappearingAsync();
            }

            /// <summary>
            /// Any settings change, such as a new known weight, can change IsCalibrationValid, so
            /// the Calibrate command re-queries its CanExecute.
            /// </summary>
            private void MerlinSettingsParameter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                CalibrateCommand.NotifyCanExecuteChanged();
            }

            /// <summary>
            /// After all queued operations have run, the list is rebuilt from DataManager for the
            /// current grouping mode, picking up what the operations changed.
            /// </summary>
            private void PendingOperationManagerOnAllOperationsExecutedSuccessfully(object? sender, bool e)
            {
                if (_savedProperties.GroupUnloadsByTruckload)
                    UpdateTruckloadList();
                else
                    UpdateUnloadsList();
            }

            /// <summary>
            /// CalibrationFactor and its string read the settings directly and have no notification
            /// of their own, so they are announced here before the list is rebuilt.
            /// </summary>
            private void MerlinSettingsParameter_CalibrationFactorUpdated(object? sender, EventArgs e)
            {
                OnPropertyChanged(nameof(CalibrationFactor));
                OnPropertyChanged(nameof(CalibrationFactorString));

                if (_savedProperties.GroupUnloadsByTruckload)
                    UpdateTruckloadList();
                else
                    UpdateUnloadsList();
            }

            private void MerlinSettingsParameter_UncertifiedWeightUpdated(object? sender, EventArgs e)
            {
                // Assigns the backing field instead of the property. This skips the generated
                // setter and with it OnUncertifiedWeightChanged, so the value is not written back
                // into the settings it came from. The change is announced by hand.
                _uncertifiedWeight = MerlinSettingsParameter.UncertifiedWeight;
                OnPropertyChanged(nameof(UncertifiedWeight));
            }

            /// <summary>
            /// Runs only when the value changes through the generated setter, keeping the settings
            /// value in step with what was typed or calculated.
            /// </summary>
            partial void OnUncertifiedWeightChanged(double value)
            {
                MerlinSettingsParameter.UncertifiedWeight = value;
            }

            /// <summary>
            /// Filters the data manager's unloads by the navigation filter and sorts them into
            /// ViewableUnloads. It then announces the list, the page slice and the page count.
            /// DataManager and _attributes must already be set by OnAttributesReceived.
            /// </summary>
            private void UpdateUnloadsList()
            {
                var unloads =
                    _farmObjectFilterService.FilterILoads(DataManager.ViewableUnloads, DataManager.FarmInfo, _attributes.ClientFarmFieldFilter);
                ApplySort(new SortParameter(SelectedSortFilter, SortDirection), unloads);
                OnPropertyChanged(nameof(ViewableUnloads));
                OnPropertyChanged(nameof(PagedViewableUnloads));
                OnPropertyChanged(nameof(NumberOfPages));
                OnPropertyChanged(nameof(NumberOfPagesText));
            }

            /// <summary>
            /// Groups the filtered nonzero-factor unloads on the TruckloadId and TruckId pair.
            /// Unloads that share a truckload id but come from different trucks form separate
            /// truckloads.
            /// </summary>
            private void UpdateTruckloadList()
            {
                var unloads =
                    _farmObjectFilterService.FilterILoads(DataManager.ViewableUnloads, DataManager.FarmInfo, _attributes.ClientFarmFieldFilter)
                        .Select(l => (ILoad)l).Where(u => u.CalibrationFactor != 0).ToList();
                
                var truckloads = unloads
                    .GroupBy(unload => new { unload.TruckloadId, unload.TruckId })
                    .Select(unloadGroup => new Truckload(unloadGroup.ToList(),  UnitSettings.WeightConverter))
                    .ToList();

                // Orders truckloads by DateTimeForOrdering, newest first, before the sort service
                // applies the selected method and direction.
                var sortedTruckloads = truckloads.OrderByDescending(truckload => truckload.DateTimeForOrdering).ToList();
                
                ApplySort(new SortParameter(SelectedSortFilter, SortDirection), sortedTruckloads);
                OnPropertyChanged(nameof(ViewableTruckloads));
                OnPropertyChanged(nameof(PagedViewableTruckloads));
                OnPropertyChanged(nameof(NumberOfPages));
                OnPropertyChanged(nameof(NumberOfPagesText));
            }

            /// <summary>
            /// Replaces the contents of ViewableUnloads with the sorted loads, skipping any with a
            /// zero calibration factor, then returns to page 1. Zero-factor loads never reach the
            /// list, so a selection made from it gives the rescale in AdjustUnload a nonzero
            /// divisor.
            /// </summary>
            private void ApplySort(SortParameter sortParameter, IEnumerable<ILoad> unloads)
            {
                ViewableUnloads.Clear();
                foreach (var unload in _farmObjectSortService.SortILoads(unloads, sortParameter.SortMethod,
                             sortParameter.SortDirection))
                {
                    if (unload.CalibrationFactor != 0)
                        ViewableUnloads.Add(unload);
                }

                CurrentPageNumber = 1;
                OnPropertyChanged(nameof(PagedViewableUnloads));
            }

            /// <summary>
            /// Truckload version of ApplySort. It refills ViewableTruckloads in place from the sort
            /// service, keeps only truckloads with a nonzero average factor, and returns to page 1.
            /// </summary>
            private void ApplySort(SortParameter sortParameter, IEnumerable<Truckload> truckloads)
            {
                ViewableTruckloads.Clear();
                foreach (var truckload in _farmObjectSortService.SortTruckloads(truckloads, sortParameter.SortMethod,
                             sortParameter.SortDirection))
                {
                    if (truckload.AvgCalibrationFactor != 0)
                        ViewableTruckloads.Add(truckload);
                }

                CurrentPageNumber = 1;
                OnPropertyChanged(nameof(PagedViewableUnloads));
            }
            
            /// <summary>
            /// Instruction page N maps to the Android asset weightcalibrationN.html, so page 2
            /// loads weightcalibration2.html.
            /// </summary>
            public string InstructionHtmlPagePath => $"file:///android_asset/weightcalibration{CurrentInstructionPage}.html";

            /// <summary>
            /// Queues one Modify operation per selected load. Each operation sets the load's factor
            /// to the current settings factor and scales its weight by new factor over old, so
            /// 10000 recorded at 0.8 becomes 12500 at 1.0. The completion handler is detached while
            /// queuing and attached again afterwards, so completion events do not rebuild the list
            /// during the loop. The selection is then cleared and the list rebuilt once.
            /// </summary>
            [RelayCommand]
            private async Task AdjustUnload()
            {
                PendingOperationManager.AllOperationsExecutedSuccessfully -= PendingOperationManagerOnAllOperationsExecutedSuccessfully;
                if (GroupUnloadsByTruckload)
                {
                    var selection = SelectedTruckloads.Cast<Truckload>().ToList();
                    // Expands each selected truckload into its unloads and skips zero factors, so
                    // the ratio below always has a nonzero divisor.
                    foreach (var unload in selection.SelectMany(t => t.Unloads).Where(u => u.CalibrationFactor != 0))
                    {
                        LoadToEdit = (Load)unload;
                        
                        // The copy receives the new values while LoadToEdit keeps the old ones, so
                        // the operation carries distinct original and new entries.
                        var modifiedEntry = LoadToEdit.ShallowCopy();
                        modifiedEntry.CalibrationFactor = MerlinSettingsParameter.CalibrationFactor;
                        modifiedEntry.Weight = LoadToEdit.Weight * (modifiedEntry.CalibrationFactor / LoadToEdit.CalibrationFactor);
                        await _pendingOperationQueuer!.QueueOperation(new UefOperation()
                        {
                            Id = Guid.NewGuid(),
                            Action = SimpleAction.Modify,
                            ApplyToFarmObjectFlags = (int)FarmObjectFlag.None,
                            OriginalEntry = LoadToEdit,
                            NewEntry = modifiedEntry
                        });
                    }

                    SelectedTruckloads = new List<object>();
                    PendingOperationManager.AllOperationsExecutedSuccessfully += PendingOperationManagerOnAllOperationsExecutedSuccessfully;
                    UpdateTruckloadList();
                }
                else
                {
                    var selection = SelectedUnloads.Cast<Load>().ToList();
                    foreach (var load in selection)
                    {
                        LoadToEdit = load;
                        
                        var modifiedEntry = LoadToEdit.ShallowCopy();
                        modifiedEntry.CalibrationFactor = MerlinSettingsParameter.CalibrationFactor;
                        modifiedEntry.Weight = LoadToEdit.Weight * (modifiedEntry.CalibrationFactor / LoadToEdit.CalibrationFactor);
                        await _pendingOperationQueuer!.QueueOperation(new UefOperation()
                        {
                            Id = Guid.NewGuid(),
                            Action = SimpleAction.Modify,
                            ApplyToFarmObjectFlags = (int)FarmObjectFlag.None,
                            OriginalEntry = LoadToEdit,
                            NewEntry = modifiedEntry
                        });
                    }

                    SelectedUnloads = new List<object>();
                    PendingOperationManager.AllOperationsExecutedSuccessfully += PendingOperationManagerOnAllOperationsExecutedSuccessfully;
                    UpdateUnloadsList();
                }
            }


            /// <summary>
            /// Prompts for the certified scale weight, and cancelling does nothing. Text that does
            /// not parse as a double in the current culture, or lies outside 0 to 10,000,000, shows
            /// an error and keeps the old value. A valid entry is stored in settings and clears
            /// Calibrated so a new calibration can run.
            /// </summary>
            [RelayCommand]
            private async Task EnterKnownWeight()
            {
                var result = await _dialogs.PromptAsync(new PromptConfig()
                {
                    Title = ResourceStrings.CertifiedScaleWeight,
                    OkText = ResourceStrings.Save,
                    CancelText = ResourceStrings.Cancel,
                    IsCancellable = true,
                    InputType = InputType.DecimalNumber
                });

                if (result.Ok)
                {
                    if (double.TryParse(result.Text, out var i) && VerifyKnownWeight(i))
                    {
                        MerlinSettingsParameter.KnownWeight = i;
                        Calibrated = false;
                    }
                    else
                    {
                        await _dialogs.AlertAsync(ResourceStrings.CertifiedScaleWeightInvalid);
                    }
                }
            }
            
            /// <summary>
            /// Prompts for the grain cart weight with the same parsing and range rules. A valid
            /// entry drops both selections and goes through the UncertifiedWeight setter, so
            /// OnUncertifiedWeightChanged also stores it in settings.
            /// </summary>
            [RelayCommand]
            private async Task EnterUncertifiedWeight()
            {
                var result = await _dialogs.PromptAsync(new PromptConfig()
                {
                    Title = ResourceStrings.GrainCartWeight,
                    OkText = ResourceStrings.Save,
                    CancelText = ResourceStrings.Cancel,
                    IsCancellable = true,
                    InputType = InputType.DecimalNumber
                });

                if (result.Ok)
                {
                    if (double.TryParse(result.Text, out var i) && VerifyUncertifiedWeight(i))
                    {
                        SelectedUnloads = new List<object>();
                        SelectedTruckloads = new List<object>();
                        UncertifiedWeight = i;
                    }
                    else
                    {
                        await _dialogs.AlertAsync(ResourceStrings.GrainCartWeightInvalid);
                    }
                }
            }

            [RelayCommand]
            private void DisplayInstructionPressed()
            {
                DisplayInstructions = true;
            }

            /// <summary>
            /// Prompts for a factor, accepted only from 0.1 to 2 inclusive. For example, 2.5 is
            /// rejected with a message naming both bounds. A valid factor drops the selections, is
            /// sent through SendNewCalibrationFactor and clears Calibrated.
            /// </summary>
            [RelayCommand]
            private async Task EnterCalibrationFactor()
            {
                var result = await _dialogs.PromptAsync(new PromptConfig()
                {
                    Title = ResourceStrings.CalibrationFactor,
                    OkText = ResourceStrings.SetCalibrationFactor,
                    CancelText = ResourceStrings.Cancel,
                    IsCancellable = true,
                    InputType = InputType.DecimalNumber
                });

                if (result.Ok)
                {
                    if (double.TryParse(result.Text, out var i) && VerifyCalibrationFactor(i))
                    {
                        SelectedUnloads = new List<object>();
                        SelectedTruckloads = new List<object>();
                        MerlinSettingsParameter.SendNewCalibrationFactor(i);
                        Calibrated = false;
                    }
                    else
                    {
                        await _dialogs.AlertAsync(string.Format(ResourceStrings.CalibrationFactorInvalid,
                            MinCalibrationFactor, MaxCalibrationFactor));
                    }
                }
            }

            /// <summary>
            /// Resets the factor through the settings and clears Calibrated, so Calibrate can run
            /// again when the weights are valid.
            /// </summary>
            [RelayCommand]
            private void ResetCalibration()
            {
                MerlinSettingsParameter.ResetCalibrationFactor();
                Calibrated = false;
            }

            /// <summary>
            /// Enabled only while both weights are in range and no calibration has been sent since
            /// the last change. Both Merlin units must be online; otherwise an alert is shown and
            /// nothing is sent. A selected load whose recorded factor differs from the current one
            /// raises a mismatch prompt. A true result from ConfirmAsync cancels the calibration,
            /// and any other result proceeds.
            /// </summary>
            [RelayCommand(CanExecute = nameof(CanCalibrate))]
            private async Task Calibrate()
            {
                if (!_merlinWeightParameter.Merlin1Online || !_merlinWeightParameter.Merlin2Online)
                {
                    await _dialogs.AlertAsync(new AlertConfig
                    {
                        Title = "Weight Calibration Fail",
                        Message = ResourceStrings.WeightCalibrationFail
                    });
                    return;
                }

                var calibrationWarning = false;
                var shouldCalibrate = true;
                
                if (_savedProperties.GroupUnloadsByTruckload)
                {
                    var selection = SelectedTruckloads.Cast<Truckload>().ToList();
                    foreach (var unload in selection.SelectMany(i => i.Unloads))
                    {
                        // Any difference between the recorded and the current factor, such as 0.8
                        // against 0.95, raises the warning. Both are compared in the controller's
                        // billionths, as the unload and the settings scale one raw value apart.
                        if (Math.Round(unload.CalibrationFactor, 9) != Math.Round(MerlinSettingsParameter.CalibrationFactor, 9))
                            calibrationWarning = true;
                    }
                }
                else
                {
                    var selection = SelectedUnloads.Cast<Load>().ToList();
                    foreach (var unload in selection)
                    {
                        if (Math.Round(unload.CalibrationFactor, 9) != Math.Round(MerlinSettingsParameter.CalibrationFactor, 9))
                            calibrationWarning = true;
                    }
                }
                
                
                // The prompt runs on the main thread and is awaited, so shouldCalibrate is final
                // before it is read below.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    if (calibrationWarning)
                    {
                        if (await _dialogs.ConfirmAsync(new ConfirmConfig()
                            {
                                Title = ResourceStrings.CalibrationFactorMismatch,
                                Message = ResourceStrings.CalibrationFactorMismatchMessage
                            }))
                        {
                            shouldCalibrate = false;
                        }
                    }
                });

                if (shouldCalibrate)
                {
                    // After sending, Calibrated disables the command and both weights return to
                    // zero. Setting UncertifiedWeight also clears the value in settings through
                    // OnUncertifiedWeightChanged.
                    MerlinSettingsParameter.SendNewCalibrationFactorWeights();
                    Calibrated = true;
                    UncertifiedWeight = 0;
                    MerlinSettingsParameter.KnownWeight = 0;
                }

            }

            /// <summary>
            /// Calibrated reaches this check through its attributes, while changes to either weight
            /// reach the command through the settings PropertyChanged handler.
            /// </summary>
            private bool CanCalibrate => IsCalibrationValid && !Calibrated;

            private bool IsCalibrationValid => MerlinSettingsParameter != null &&
                                               VerifyKnownWeight(MerlinSettingsParameter.KnownWeight) &&
                                               VerifyUncertifiedWeight(MerlinSettingsParameter.UncertifiedWeight);

            /// <summary>
            /// Relational patterns are false for NaN, so a parsed NaN is rejected. The bounds are
            /// inclusive, so 0 and 10,000,000 both pass.
            /// </summary>
            private static bool VerifyKnownWeight(double knownWeight)
            {
                return knownWeight is >= MinCalibrationWeight and <= MaxCalibrationWeight;
            }

            private static bool VerifyUncertifiedWeight(double uncertifiedWeight)
            {
                return uncertifiedWeight is >= MinCalibrationWeight and <= MaxCalibrationWeight;
            }

            /// <summary>
            /// Same inclusive pattern for the factor: 0.1 and 2 pass, 0.09 fails.
            /// </summary>
            private static bool VerifyCalibrationFactor(double calibrationFactor)
            {
                return calibrationFactor is >= MinCalibrationFactor and <= MaxCalibrationFactor;
            }

            /// <summary>
            /// Sums the selected truckloads in display units, rounding each term before adding it.
            /// Volume is kept to 3 decimals in cubic metres and whole units otherwise, and weight
            /// is converted from kilograms and kept to 2 decimals in pounds and whole units
            /// otherwise. For example, 12.3456 m3 and 7.1 m3 add as 12.346 plus 7.1, about 19.446.
            /// Math.Round sends halves to the even neighbour. The sum becomes the uncertified
            /// weight and clears Calibrated.
            /// </summary>
            [RelayCommand]
            private void CalculateTruckloadUncertifiedWeight()
            {
                var calc = 0D;

                var selection = SelectedTruckloads.Cast<Truckload>().ToList();
                foreach (var load in selection)
                {
                    if (UnitSettings.UnitType == UnitType.Volume)
                    {
                        calc += UnitSettings.VolumeUnit == VolumeUnit.m3 ? Math.Round(load.AccumulatedVolume, 3) : Math.Round(load.AccumulatedVolume);
                    }
                    else
                    {
                        calc += UnitSettings.WeightUnit == WeightUnit.lbs ? Math.Round(UnitManager.ConvertToSelectedWeight(load.TotalWeightKg), 2) : Math.Round(UnitManager.ConvertToSelectedWeight(load.TotalWeightKg));
                    }
                }

                UncertifiedWeight = calc;
                MerlinSettingsParameter.UncertifiedWeight = calc;
                Calibrated = false;
            }

            /// <summary>
            /// Same sum over selected single loads, using values already in selected units. Pound
            /// weights here keep 3 decimals instead of 2.
            /// </summary>
            [RelayCommand]
            private void CalculateUnloadUncertifiedWeight()
            {
                var calc = 0D;

                var selection = SelectedUnloads.Cast<Load>().ToList();
                foreach (var load in selection)
                {
                    if (UnitSettings.UnitType == UnitType.Volume)
                    {
                        calc += UnitSettings.VolumeUnit == VolumeUnit.m3 ? Math.Round(load.VolumeInSelectedUnits, 3) : Math.Round(load.VolumeInSelectedUnits);
                    }
                    else
                    {
                        calc += UnitSettings.WeightUnit == WeightUnit.lbs ? Math.Round(load.WeightInSelectedUnits, 3) : Math.Round(load.WeightInSelectedUnits);
                    }
                }

                UncertifiedWeight = calc;
                MerlinSettingsParameter.UncertifiedWeight = calc;
                Calibrated = false;
            }

            /// <summary>
            /// Page bounds for the four navigation commands. Every CurrentPageNumber change
            /// re-queries all four.
            /// </summary>
            private bool IsNotFirstPage => !(CurrentPageNumber == 1);

            [RelayCommand(CanExecute = nameof(IsNotFirstPage))]
            private void GoToFirstPage() => CurrentPageNumber = 1;

            private bool IsNotLastPage => CurrentPageNumber < NumberOfPages;

            [RelayCommand(CanExecute = nameof(IsNotLastPage))]
            private void GoToLastPage() => CurrentPageNumber = NumberOfPages;

            [RelayCommand(CanExecute = nameof(IsNotFirstPage))]
            private void GoToPreviousPage() => CurrentPageNumber--;

            [RelayCommand(CanExecute = nameof(IsNotLastPage))]
            private void GoToNextPage() => CurrentPageNumber++;

            /// <summary>
            /// Flips the saved grouping mode and rebuilds the list for the new mode. It then
            /// announces the grouping properties, which read the saved value directly and have no
            /// notification of their own.
            /// </summary>
            [RelayCommand]
            private void ChangeGrouping()
            {
                _savedProperties.GroupUnloadsByTruckload = !_savedProperties.GroupUnloadsByTruckload;
                if (_savedProperties.GroupUnloadsByTruckload)
                    UpdateTruckloadList();
                else
                    UpdateUnloadsList();
                OnPropertyChanged(nameof(GroupUnloadsByTruckload));
                OnPropertyChanged(nameof(GroupingIcon));
                OnPropertyChanged(nameof(GroupingIconColor));
                OnPropertyChanged(nameof(GroupingIconBackgroundColour));
            }

            /// <summary>
            /// Format 0.0#### keeps at least one and at most five decimals: 1 shows as 1.0, 0.95 as
            /// 0.95 and 1.1234567 as 1.12346.
            /// </summary>
            public string CalibrationFactorString => (String.Format("{0:0.0####}", MerlinSettingsParameter.CalibrationFactor) ?? "");
            public double CalibrationFactor => MerlinSettingsParameter.CalibrationFactor;
            public bool GroupUnloadsByTruckload =>  _savedProperties.GroupUnloadsByTruckload;
            /// <summary>
            /// Icon glyph and both colours switch with the grouping mode, and ChangeGrouping
            /// announces them.
            /// </summary>
            public string GroupingIcon =>
                _savedProperties.GroupUnloadsByTruckload
                    ? "\uF0C9"
                    : "\uF0D1";
            public Color GroupingIconBackgroundColour =>
                _savedProperties.GroupUnloadsByTruckload
                    ? MauiEColors.EPrimary
                    : MauiEColors.Truck;
            public Color GroupingIconColor =>
                _savedProperties.GroupUnloadsByTruckload
                    ? MauiEColors.White
                    : MauiEColors.Black;

            [RelayCommand]
            private void AcknowledgeInstructions()
            {
                DisplayInstructions = false;
            }

            /// <summary>
            /// Enabled on pages 1 to 3. The method also checks the bound itself, so a direct call
            /// on page 4 changes nothing.
            /// </summary>
            private bool CanGoToNextInstructionPage => CurrentInstructionPage < MaxInstructionPages;


            [RelayCommand(CanExecute = nameof(CanGoToNextInstructionPage))]
            private void GoToNextInstructionPage()
            {
                if (CurrentInstructionPage < MaxInstructionPages)
                {
                    CurrentInstructionPage++;
                }

                OnPropertyChanged(nameof(InstructionHtmlPagePath));
                OnPropertyChanged(nameof(InstructionPaginationText));
            }

            /// <summary>
            /// Enabled from page 2 upward. The method also checks the bound, so page 1 is never
            /// left downward.
            /// </summary>
            private bool CanGoToPreviousInstructionPage => CurrentInstructionPage > 1;

            [RelayCommand(CanExecute = nameof(CanGoToPreviousInstructionPage))]
            private void GoToPreviousInstructionPage()
            {
                if (CurrentInstructionPage > 1)
                {
                    CurrentInstructionPage--;
                }

                OnPropertyChanged(nameof(InstructionHtmlPagePath));
                OnPropertyChanged(nameof(InstructionPaginationText));
            }

            public string InstructionPaginationText => $"Page {CurrentInstructionPage} of {MaxInstructionPages}";

            public string NumberOfPagesText => $"Page {CurrentPageNumber} of {NumberOfPages}";

            /// <summary>
            /// Ceiling of the active list's count divided by 15, never below 1. Thirty items give 2
            /// pages, 31 give 2 plus 1 for the remainder, which is 3, and an empty list gives 1, so
            /// the text reads Page 1 of 1.
            /// </summary>
            public int NumberOfPages
            {
                get
                {
                    var numResultsFiltered = GroupUnloadsByTruckload ? ViewableTruckloads.Count : ViewableUnloads.Count;

                    var numPagesInt = numResultsFiltered / RecordsPerPage;
                    var numPagesRemainder = numResultsFiltered % RecordsPerPage > 0 ? 1 : 0;
                    var totalNumPages = numPagesInt + numPagesRemainder;
                    return totalNumPages == 0 ? 1 : totalNumPages;
                }
            }
        }
}
