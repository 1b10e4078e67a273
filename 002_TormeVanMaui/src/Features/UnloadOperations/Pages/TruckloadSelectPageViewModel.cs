/*
 * Lists unloads grouped into truckloads, ten per page, with commands to page through them, re-sort
 * them, open the unload, filter and grouping pages, and email a report. OnAttributesReceived must
 * run before the list is built, because it sets DataManager and _attributes, which
 * UpdateTruckloadList and the commands dereference. On appearing, or when attributes come back,
 * UpdateTruckloadList filters the data manager's unloads and groups them. It then sorts them and
 * publishes the result on the main thread, clamping the page number. The email command shows a
 * prompt whose callback sends the report on a background task, one send at a time.
 */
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
using System.Collections;
using System.ComponentModel;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class TruckloadSelectPageViewModel : BasePageViewModel
{
    [ObservableProperty]
    private IUnitSettings _unitSettings;

    /// <summary>
    /// Backed by saved properties rather than a field, so the chosen direction outlives this view
    /// model; the setter raises no change when the value is unchanged, and changing it does not
    /// re-sort the list by itself.
    /// </summary>
    public ListSortDirection SelectedSortDirection
    {
        get
        {
            return _savedProperties.UnloadSortDirection;
        }
        set
        {
            if (_savedProperties.UnloadSortDirection == value)
            {
                return;
            }

            _savedProperties.UnloadSortDirection = value;
            OnPropertyChanged(nameof(SelectedSortDirection));
        }
    }

    [ObservableProperty]
    private SortMethod _selectedSortFilter;

    [ObservableProperty]
    private string _detailText;

    public IEnumerable<SortMethod> SortFilters { get; } = SortControlFilters.UnloadsFilters;

    private const int RecordsPerPage = 10;

    /// <summary>
    /// Every page change re-evaluates all four paging commands and refreshes the page label and the
    /// visible slice.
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
    [NotifyPropertyChangedFor(nameof(PagedViewableTruckloads))]
    private int _currentPageNumber = 1;
    /// <summary>
    /// Private, but still usable as the CanExecute source for the generated commands.
    /// </summary>
    private bool IsNotFirstPage => CurrentPageNumber != 1;
    private bool IsNotLastPage => CurrentPageNumber < NumberOfPages;
    public string NumberOfPagesText => $"Page {CurrentPageNumber} of {NumberOfPages}";

    /// <summary>
    /// A new list changes the page count, so next/last commands are re-checked; first/previous
    /// depend only on the page number and are not.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PagedViewableTruckloads))]
    [NotifyPropertyChangedFor(nameof(NumberOfPages))]
    [NotifyPropertyChangedFor(nameof(NumberOfPagesText))]
    [NotifyCanExecuteChangedFor(nameof(GoToNextPageCommand))]
    [NotifyCanExecuteChangedFor(nameof(GoToLastPageCommand))]
    private IEnumerable<Truckload> _viewableTruckloads;
    /// <summary>
    /// Page 3 skips (3 - 1) * 10 = 20 items and takes the next 10, i.e. items 21 to 30; a short
    /// last page returns fewer.
    /// </summary>
    public List<Truckload> PagedViewableTruckloads => ViewableTruckloads
            .Skip((CurrentPageNumber - 1) * RecordsPerPage)
            .Take(RecordsPerPage)
            .ToList();

    /// <summary>
    /// Rounds up and never returns 0: 25 items give 2 + 1 = 3 pages, 20 give exactly 2, and an
    /// empty list gives 0, replaced by 1 so the label reads "Page 1 of 1". The sequence is
    /// enumerated twice.
    /// </summary>
    public int NumberOfPages => (ViewableTruckloads.Count() / RecordsPerPage)
        + (ViewableTruckloads.Count() % RecordsPerPage > 0 ? 1 : 0) is var result and not 0 ? result : 1;

    public IDataManager DataManager { get; private set; }

    public ActionDisplayProperties AddUnloadActionProperties { get; } = new(96);

    public ActionDisplayProperties FilterActionProperties { get; } = new(96);
    
    public ActionDisplayProperties EmailActionProperties { get; } = new(96);

    private UnloadSelectPageViewModelAttributes _attributes;
    private readonly IServiceResolver _serviceResolver;
    private IUserDialogs _dialogs;
    private global::Common.Logging.ILog _logger;
    private IVelmezoSavedProperties _savedProperties;
    private IReportSender _reportSender;
    private readonly IFarmObjectFilterService _farmObjectFilterService;
    private readonly IFarmObjectSortService _farmObjectSortService;
    /// <summary>
    /// One prompt configuration is reused for every email request; its callbacks are attached in
    /// the constructor.
    /// </summary>
    private PromptConfig _emailPromptConfig = new()
    {
        Title = "Email",
        Message = "Enter a valid email address to send to.",
        InputType = InputType.Email,
    };
    /// <summary>
    /// A single permit, so only one report send runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _emailLock = new(1, 1);

    public TruckloadSelectPageViewModel(ILogProvider logprovider, 
        BasePageService basePageService, 
        IServiceResolver serviceResolver, 
        IUserDialogs dialogs, 
        IVelmezoSavedProperties savedProperties,
        IReportSender reportSender,
        IFarmObjectFilterService farmObjectFilterService,
        IFarmObjectSortService farmObjectSortService,
        IUnitSettings unitSettings) 
        : base(basePageService)
    {
        _serviceResolver = serviceResolver;
        _dialogs = dialogs;
        _logger = logprovider.GetLogger<UnloadSelectPageViewModel>();
        _savedProperties = savedProperties;
        _reportSender = reportSender;
        _farmObjectFilterService = farmObjectFilterService;
        _farmObjectSortService = farmObjectSortService;
        UnitSettings = unitSettings;

        // Validates on each keystroke, so the dialog can mark the entry invalid before it is
        // submitted.
        _emailPromptConfig.OnAction = HandleEmailInput;
        _emailPromptConfig.OnTextChanged = (args) => args.IsValid = _reportSender.ValidateEmail(args.Value);

        // Starts empty so NumberOfPages and PagedViewableTruckloads can be read before the first
        // load without a null reference.
        ViewableTruckloads = [];
        // Defaults to the first available sort method; First throws if UnloadsFilters is empty.
        SelectedSortFilter = SortFilters.First();
    }
    protected override Task OnAttributesReceived(object attributes)
    {
        // Other attribute types are only passed to the base, leaving DataManager and _attributes
        // as they were.
        if (attributes is not UnloadSelectPageViewModelAttributes receivedAttributes)
        {
            return base.OnAttributesReceived(attributes);
        }

        DataManager = _serviceResolver.GetDataManager(receivedAttributes.PageDataType);
        _attributes = receivedAttributes;
        FilterActionProperties.AllowAction = _attributes.AllowFiltering;
        AddUnloadActionProperties.AllowAction = _attributes.AllowNewUnloads;
        DetailText = _attributes.PageDataType == PageDataType.Current ? ResourceStrings.Current : ResourceStrings.Archive;
        return base.OnAttributesReceived(attributes);
    }
    /// <summary>
    /// A FarmInfoFilter replaces the stored filter before the rebuild, so the next UpdateFilter
    /// navigation starts from it.
    /// </summary>
    protected override Task OnAttributesReceivedReversed(object attributes)
    {
        if (attributes is FarmInfoFilter filter)
        {
            _attributes.ClientFarmFieldFilter = filter;
        }

        // Raises change notifications on the truckloads already shown so bound rows refresh even
        // before the rebuilt list is published.
        foreach (var vt in ViewableTruckloads)
        {
            vt.RaiseAllPropertiesChanged();
        }
        UpdateTruckloadList();
        
        return base.OnAttributesReceivedReversed(attributes);
    }
    public override Task OnAppearingAsync()
    {
        UpdateTruckloadList();
        
        return base.OnAppearingAsync();
    }

    [RelayCommand(CanExecute = nameof(IsNotFirstPage))]
    private void GoToFirstPage()
    {
        CurrentPageNumber = 1;
    }
    [RelayCommand(CanExecute = nameof(IsNotLastPage))]
    private void GoToLastPage()
    {
        CurrentPageNumber = NumberOfPages;
    }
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
        // A null load opens the form for a new unload.
        await NavigateAsync(
            nameof(UnloadFormPage),
            new UnloadFormPageViewModelAttributes(null, _attributes.PageDataType));
    }

    [RelayCommand]
    private async Task UpdateFilter()
    {
        await NavigateAsync(
            nameof(UnloadFilterPage),
            new FilterUnloadsPageViewModelAttributes(
                DataManager.FarmInfo,
                _attributes.ClientFarmFieldFilter,
                FilterType.Unloads,
                Enums.UnloadOperationGrouping.Truckload));
    }

    [RelayCommand]
    private async Task RowTapped(ILoad load)
    {
        await NavigateAsync(
            nameof(UnloadFormPage),
            new UnloadFormPageViewModelAttributes(load, _attributes.PageDataType));
    }

    [RelayCommand]
    private void SortChanged(SortParameter sortParameter)
    {
        // Re-sorts the truckloads already shown with the given parameter, without filtering or
        // grouping again; UpdateTruckloadList still sorts by SelectedSortFilter and
        // SelectedSortDirection.
        SortTruckloads(sortParameter, ViewableTruckloads.ToList());
    }

    [RelayCommand]
    private async Task GoToUnloads()
    {
        // Turns off grouping by truckload in saved properties, then goes to the relative route
        // with the same attributes.
        VelmezoSavedProperties.GroupUnloadsByTruckload = false;
        await NavigateAsync($"../{nameof(UnloadSelectPage)}", _attributes);
    }

    [RelayCommand]
    private async Task EmailPressed()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // Pre-fills the prompt with the last address saved by a successful entry.
            _emailPromptConfig.Text = _savedProperties.SavedEmail;
            _dialogs.Prompt(_emailPromptConfig);
        });
    }

    private void UpdateTruckloadList()
    {
        // The group key uses the parent truckload and truck ids when present and otherwise the
        // unload's own ids. An unload with ParentTruckloadId 7 and TruckloadId 9 therefore joins
        // group 7. Anonymous-type keys compare both members, so the same truckload on different
        // trucks forms two groups.
        var grouped = _farmObjectFilterService.FilterILoads(DataManager.ViewableUnloads, DataManager.FarmInfo, _attributes.ClientFarmFieldFilter)
            .GroupBy(unload => new
            {
                truckload = unload.ParentTruckloadId ?? unload.TruckloadId,
                truck = unload.ParentTruckId ?? unload.TruckId
            })
            .Select(unloadGroup => new Truckload(unloadGroup.ToList(), UnitSettings.WeightConverter))
            .ToList();

        // Hands the sort service a newest-first starting order and the persisted sort choice.
        SortTruckloads(
            new SortParameter(SelectedSortFilter, SelectedSortDirection),
            grouped.OrderByDescending(truckload => truckload.DateTimeForOrdering).ToList());
    }

    private void SortTruckloads(SortParameter sortParameter, IEnumerable<Truckload> truckloads)
    {
        var sorted = _farmObjectSortService.SortTruckloads(truckloads, sortParameter.SortMethod, sortParameter.SortDirection);
        // Not awaited, so the list and page number may change after this method returns.
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            ViewableTruckloads = sorted;
            // A shrunken list resets to page 1 rather than to the new last page: being on page 4
            // when the list drops to 2 pages lands on page 1.
            CurrentPageNumber = CurrentPageNumber > NumberOfPages
                ? 1
                : CurrentPageNumber;
        });
    }
    /// <summary>
    /// Runs as the prompt callback, hence async void; a cancelled prompt does nothing.
    /// </summary>
    private async void HandleEmailInput(PromptResult userProvidedEmailResponse)
    {
        if (!userProvidedEmailResponse.Ok)
            return;

        if (_reportSender.ValidateEmail(userProvidedEmailResponse.Value))
        {
            // The address is saved before sending, so it is pre-filled next time even if the send
            // fails.
            _savedProperties.SavedEmail = userProvidedEmailResponse.Value;
            await Task.Run(async () => await CreateAndSendUnloadsAndTransfersReport(_savedProperties.SavedEmail))
                .ThrowsExceptionOnMainThread();
        }
        else
        {
            // Dialogs are shown through the main thread because this callback may run elsewhere.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _dialogs.Alert($"{userProvidedEmailResponse.Value} is an invalid email.", "Invalid Email");
            });
        }
    }
    private async Task CreateAndSendUnloadsAndTransfersReport(string emailAddress)
    {
        
        // Waits up to 5 seconds for a running send to finish; if it does not, the request is
        // dropped with only a log warning and no message to the user.
        if (await _emailLock.WaitAsync(5000))
        {
            MainThread.BeginInvokeOnMainThread(() => _dialogs.ShowLoading($"Emailing unload and transfer report to {emailAddress}"));
            try
            {
                // Logs the counts of all viewable unloads and transfers, before any filter is
                // applied by the report sender.
                _logger.Info($"Sending unload report to {emailAddress}. {DataManager.ViewableUnloads.Count} unload/s. {DataManager.ViewableTransfers.Count} transfer/s");
                await _reportSender.SendReport(emailAddress, DataManager, _attributes.ClientFarmFieldFilter, _savedProperties);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _dialogs.HideLoading();
                    _dialogs.Alert("Report sent!", "Success!");
                });
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the user sees a generic connection alert.
                _logger.Error("Exception Occured during unload reporting " + ex.Message);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _dialogs.HideLoading();
                    _dialogs.Alert($"Unable to send email report. Please check your connection settings and try again.", "Check Connection");
                });
            }
            finally
            {
                // Runs whatever the outcome, so the loading indicator is hidden and the permit
                // returned even after a failure; any exception from Release is swallowed.
                MainThread.BeginInvokeOnMainThread(() => _dialogs.HideLoading());

                try { _emailLock.Release(); } catch { }
            }
        }
        else
        {
            _logger.Warn("Failed to acquire email lock!");
        }
    }
}
