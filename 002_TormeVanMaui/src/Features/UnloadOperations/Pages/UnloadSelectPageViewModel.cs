/*
 * Shows the unloads from a data manager as a filtered, sorted list, split into pages of twenty,
 * and emails a report of unloads and transfers. OnAttributesReceived picks the DataManager and
 * stores the page attributes, and it must run before the page appears, because UpdateUnloadsList
 * reads both. Each appearance filters the data manager's unloads, and SortUnloads sorts them on a
 * worker thread. The sorted list is then assigned to ViewableUnloads on the main thread, and every
 * paging property is derived from that list and CurrentPageNumber. The email prompt hands its
 * input to HandleEmailInput, which sends the report under a one-slot semaphore.
 */
using System.ComponentModel;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Tools;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Email;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class UnloadSelectPageViewModel : BasePageViewModel
{
    [ObservableProperty] private IUnitSettings _unitSettings;

    [ObservableProperty] private SortMethod _selectedSortFilter;

    [ObservableProperty] private IEnumerable<SortMethod> _sortFilters;

    [ObservableProperty] private string _detailText;

    /// <summary>
    /// Replacing the list refreshes the page slice, the page count and the next and last commands.
    /// The first and previous commands depend only on the page number, so they are not refreshed
    /// here.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PagedViewableUnloads))]
    [NotifyPropertyChangedFor(nameof(NumberOfPages))]
    [NotifyPropertyChangedFor(nameof(NumberOfPagesText))]
    [NotifyCanExecuteChangedFor(nameof(GoToNextPageCommand))]
    [NotifyCanExecuteChangedFor(nameof(GoToLastPageCommand))]
    private IEnumerable<ILoad> _viewableUnloads;

    /// <summary>
    /// Page numbers are one-based, running from 1 to NumberOfPages.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotFirstPage))]
    [NotifyCanExecuteChangedFor(nameof(GoToNextPageCommand))]
    [NotifyCanExecuteChangedFor(nameof(GoToPreviousPageCommand))]
    [NotifyCanExecuteChangedFor(nameof(GoToFirstPageCommand))]
    [NotifyCanExecuteChangedFor(nameof(GoToLastPageCommand))]
    [NotifyPropertyChangedFor(nameof(IsNotLastPage))]
    [NotifyPropertyChangedFor(nameof(NumberOfPages))]
    [NotifyPropertyChangedFor(nameof(NumberOfPagesText))]
    [NotifyPropertyChangedFor(nameof(PagedViewableUnloads))]
    private int _currentPageNumber = 1;

    private const int RecordsPerPage = 20;
    private UnloadSelectPageViewModelAttributes _attributes;
    private readonly IServiceResolver _serviceResolver;
    private IUserDialogs _dialogs;
    private global::Common.Logging.ILog _logger;
    private IVelmezoSavedProperties _savedProperties;
    private IReportSender _reportSender;
    private readonly IFarmObjectFilterService _farmObjectFilterService;
    private readonly IFarmObjectSortService _farmObjectSortService;

    /// <summary>
    /// The direction is stored in saved properties, so it persists across visits. Setting it to its
    /// current value raises no change notification.
    /// </summary>
    public ListSortDirection SortDirection
    {
        get => _savedProperties.UnloadSortDirection;

        set
        {
            if (_savedProperties.UnloadSortDirection == value)
            {
                return;
            }

            _savedProperties.UnloadSortDirection = value;

            OnPropertyChanged();
        }
    }

    private bool IsNotFirstPage => CurrentPageNumber != 1;
    private bool IsNotLastPage => CurrentPageNumber < NumberOfPages;
    public string NumberOfPagesText => $"Page {CurrentPageNumber} of {NumberOfPages}";

    /// <summary>
    /// Skips the earlier pages and takes one page of records. For example, page 3 skips 40 and
    /// takes items 41 to 60.
    /// </summary>
    public List<ILoad> PagedViewableUnloads =>
        ViewableUnloads.Skip((CurrentPageNumber - 1) * RecordsPerPage).Take(RecordsPerPage).ToList();

    /// <summary>
    /// Ceiling division with a floor of 1. For example, 41 records give 2 + 1 = 3 pages, and 0
    /// records give Max(0, 1) = 1 page, so the label never shows "of 0".
    /// </summary>
    public int NumberOfPages => Math.Max(ViewableUnloads.Count() / RecordsPerPage +
                                (ViewableUnloads.Count() % RecordsPerPage > 0 ? 1 : 0), 1);

    public IDataManager DataManager { get; private set; }

    public ActionDisplayProperties AddUnloadActionProperties { get; } = new(96)
    {
    };

    public ActionDisplayProperties FilterActionProperties { get; } = new(96)
    {
    };

    public ActionDisplayProperties EmailActionProperties { get; } = new(96)
    {
    };

    /// <summary>
    /// The single slot lets only one report send run at a time.
    /// </summary>
    private readonly SemaphoreSlim _emailLock = new(1, 1);

    private PromptConfig _emailPromptConfig = new()
    {
        Title = "Email",
        Message = "Enter a valid email address to send to.",
        InputType = InputType.Email
    };

    public UnloadSelectPageViewModel(ILogProvider logProvider, BasePageService basePageService,
        IServiceResolver serviceResolver, IUserDialogs dialogs, IVelmezoSavedProperties savedProperties,
        IReportSender reportSender, IFarmObjectFilterService farmObjectFilterService,
        IFarmObjectSortService farmObjectSortService, IUnitSettings unitSettings) : base(
        basePageService)
    {
        _serviceResolver = serviceResolver;
        _dialogs = dialogs;
        _logger = logProvider.GetLogger<UnloadSelectPageViewModel>();
        _savedProperties = savedProperties;
        _reportSender = reportSender;
        _farmObjectFilterService = farmObjectFilterService;
        _farmObjectSortService = farmObjectSortService;
        UnitSettings = unitSettings;
        ViewableUnloads = new List<ILoad>();
        // The prompt calls HandleEmailInput when the user confirms. The same address check runs on
        // every edit and sets IsValid for the prompt.
        _emailPromptConfig.OnAction = HandleEmailInput;
        _emailPromptConfig.OnTextChanged = args => { args.IsValid = _reportSender.ValidateEmail(args.Value); };
        SortFilters = SortControlFilters.UnloadsFilters;
        // SortControlFilters.UnloadsFilters must hold at least one entry, because First throws on
        // an empty sequence.
        SelectedSortFilter = SortFilters.First();
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        // Attributes of any other type are only passed on to the base class, and DataManager and
        // _attributes stay as they were.
        if (attributes is not UnloadSelectPageViewModelAttributes recievedAttributes)
        {
            return base.OnAttributesReceived(attributes);
        }

        // PageDataType chooses between the current and the archive data manager, and every later
        // read of unloads goes through it.
        DataManager = _serviceResolver.GetDataManager(recievedAttributes.PageDataType);

        _attributes = recievedAttributes;

        FilterActionProperties.AllowAction = _attributes.AllowFiltering;
        AddUnloadActionProperties.AllowAction = _attributes.AllowNewUnloads;
        DetailText = _attributes.PageDataType == PageDataType.Current
            ? ResourceStrings.Current
            : ResourceStrings.Archive;

        return base.OnAttributesReceived(attributes);
    }

    protected override async Task OnAttributesReceivedReversed(object attributes)
    {
        switch (attributes)
        {
            case FarmInfoFilter filter:
                // The returned filter may arrive after the page has appeared again, so the list is
                // refiltered here too.
                _attributes.ClientFarmFieldFilter = filter;
                await UpdateUnloadsList();
                break;
            // A newly added operation is merged into the shown list with Union, which drops an
            // entry already present by equality. The merged list is sorted with the current
            // settings but is not refiltered.
            case UefOperation { Action: SimpleAction.Add } addedUef:
                await SortUnloads(new SortParameter(SelectedSortFilter, SortDirection),
                    ViewableUnloads.Union([addedUef.NewEntry]).ToList());
                break;
        }

        await base.OnAttributesReceivedReversed(attributes);
    }

    public override async Task OnAppearingAsync()
    {
        // Refilters and resorts from the data manager on each appearance, so edits made on other
        // pages show up.
        await UpdateUnloadsList();
        await base.OnAppearingAsync();
    }

    [RelayCommand(CanExecute = nameof(IsNotFirstPage))]
    private void GoToFirstPage() => CurrentPageNumber = 1;

    [RelayCommand(CanExecute = nameof(IsNotLastPage))]
    private void GoToLastPage() => CurrentPageNumber = NumberOfPages;

    [RelayCommand(CanExecute = nameof(IsNotFirstPage))]
    private void GoToPreviousPage()
    {
        CurrentPageNumber--;
    }

    [RelayCommand(CanExecute = nameof(IsNotLastPage))]
    private void GoToNextPage()
    {
        CurrentPageNumber++;
    }

    [RelayCommand]
    private async Task AddNew()
    {
        // A null load tells the form to create a new unload rather than edit an existing one.
        await NavigateAsync(nameof(UnloadFormPage),
            new UnloadFormPageViewModelAttributes(null, _attributes.PageDataType));
    }

    [RelayCommand]
    private async Task UpdateFilter()
    {
        await NavigateAsync(nameof(UnloadFilterPage),
            new FilterUnloadsPageViewModelAttributes(DataManager.FarmInfo, _attributes.ClientFarmFieldFilter,
                FilterType.Unloads, Enums.UnloadOperationGrouping.Unload));
    }

    [RelayCommand]
    private async Task SortChanged(SortParameter sortParameter)
    {
        // Resorts only the list already shown, so the current filter is kept and nothing is
        // refetched.
        await SortUnloads(sortParameter, ViewableUnloads.ToList());
    }

    [RelayCommand]
    private async Task RowTapped(ILoad load)
    {
        // Opens the form on the tapped load, in the same current or archive mode as this page.
        await NavigateAsync(nameof(UnloadFormPage),
            new UnloadFormPageViewModelAttributes(load, _attributes.PageDataType));
    }

    [RelayCommand]
    private async Task GoToTruckloads()
    {
        // Sets the stored grouping choice before navigating. The same attributes are passed on, so
        // the truckload page gets the same data type and filter.
        VelmezoSavedProperties.GroupUnloadsByTruckload = true;
        await NavigateAsync($"../{nameof(TruckloadSelectPage)}", _attributes);
    }

    [RelayCommand]
    private async Task EmailPressed()
    {
        // The prompt must be shown from the main thread. It is prefilled with the last address
        // that was sent successfully to.
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            _emailPromptConfig.Text = _savedProperties.SavedEmail;
            _dialogs.Prompt(_emailPromptConfig);
        });
    }

    private async Task UpdateUnloadsList()
    {
        // Applies the stored client, farm and field filter, then sorts with the selected sort
        // method and the saved direction.
        var filtered = _farmObjectFilterService.FilterILoads(DataManager.ViewableUnloads, DataManager.FarmInfo,
            _attributes.ClientFarmFieldFilter);

        await SortUnloads(new SortParameter(SelectedSortFilter, SortDirection), filtered);

        // Raised explicitly after the sort. The list is assigned inside a main-thread callback
        // that SortUnloads does not await, so the assignment raises its own notifications again
        // when it runs.
        OnPropertyChanged(nameof(ViewableUnloads));
        OnPropertyChanged(nameof(PagedViewableUnloads));
        OnPropertyChanged(nameof(NumberOfPages));
        OnPropertyChanged(nameof(NumberOfPagesText));
    }

    /// <summary>
    /// Declared async void because the prompt callback returns nothing. A cancelled prompt does
    /// nothing. A valid address is saved and the report is built on a worker thread, while an
    /// invalid one only shows an alert.
    /// </summary>
    private async void HandleEmailInput(PromptResult userProvidedEmailResponse)
    {
        if (!userProvidedEmailResponse.Ok)
        {
            return;
        }

        if (_reportSender.ValidateEmail(userProvidedEmailResponse.Value))
        {
            _savedProperties.SavedEmail = userProvidedEmailResponse.Value;
            await Task.Run(async () => { await CreateAndSendUnloadsAndTransfersReport(_savedProperties.SavedEmail); })
                .ThrowsExceptionOnMainThread();
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _dialogs.Alert($"{userProvidedEmailResponse.Value} is an invalid email.", "Invalid Email");
            });
        }
    }

    private async Task CreateAndSendUnloadsAndTransfersReport(string emailAddress)
    {
        // Waits up to 5 * 1000 milliseconds, that is five seconds, for a send already in progress.
        // On a timeout it only logs a warning and shows the user no dialog.
        if (await _emailLock.WaitAsync(5 * 1000))
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _dialogs.ShowLoading($"Emailing unload and transfer report to {emailAddress}");
            });

            {
                try
                {
                    _logger.Info(
                        $"Sending unload report to {emailAddress}. " +
                        $"{DataManager.ViewableUnloads.Count} unload/s. " +
                        $"{DataManager.ViewableTransfers.Count} transfer/s");

                    // The report is built from the whole data manager together with the page's
                    // filter and the saved properties.
                    await _reportSender.SendReport(emailAddress, DataManager, _attributes.ClientFarmFieldFilter,
                        _savedProperties);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        _dialogs.HideLoading();
                        _dialogs.Alert("Report sent!", "Success!");
                    });
                }
                catch (Exception e)
                {
                    _logger.Error($"Exception Occured during unload reporting {e.Message}");
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        _dialogs.HideLoading();
                        _dialogs.Alert(
                            "Unable to send email report. Please check your connection settings and try again.",
                            "Check Connection");
                    });
                }
                finally
                {
                    // Hides the loading dialog on every path and frees the slot for the next send.
                    // Any exception from Release is swallowed, so the finally block cannot throw.
                    MainThread.BeginInvokeOnMainThread(() => { _dialogs.HideLoading(); });
                    try
                    {
                        _emailLock.Release();
                    }
                    catch
                    {
                    }
                }
            }
        }
        else
        {
            _logger.Warn("Failed to acquire email lock!");
        }
    }

    /// <summary>
    /// Counts sort requests, so that a finishing sort can tell whether a newer one has started
    /// since.
    /// </summary>
    private int _sortRuns;

    private async Task SortUnloads(SortParameter sortParameter, IEnumerable<ILoad> unloads)
    {
        // Only the latest sort's list is shown: an earlier one (the sort control's first sort of the
        // still empty list) may finish after it.
        var run = Interlocked.Increment(ref _sortRuns);
        // Sorting runs on a worker thread, and only the assignment is sent back to the main
        // thread.
        await Task.Run(() =>
        {
            var sorted = _farmObjectSortService.SortILoads(unloads, sortParameter.SortMethod,
                sortParameter.SortDirection);
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Drops the result if another sort started after this one.
                if (run != _sortRuns) return;
                ViewableUnloads = sorted;
                // Resets to page 1 when the current page no longer exists. For example, page 3 of
                // a list that shrinks to 25 records, which is 2 pages, becomes page 1.
                CurrentPageNumber = CurrentPageNumber > NumberOfPages ? 1 : CurrentPageNumber;
            });
        });
    }
}
