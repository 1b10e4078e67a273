/*
 * Drives a three-step drill-down picker in which the user chooses a client, then one of that
 * client's farms, then one of that farm's fields, and tapping a field navigates back with it. The
 * data manager is resolved from the attributes passed on navigation. Its client, farm and field
 * collections feed three per-tab lists, each filtered by the parent selection and a per-tab search
 * text, sorted by a per-tab sort parameter, and assigned on the main thread. CurrentTab decides
 * which list, sort method and sort direction the page exposes, and changing the tab rebuilds that
 * tab's list. Collection-change events, subscribed only while the page is visible, and executed
 * farm operations keep the lists and selections in step with added, edited or deleted objects.
 * Attributes must arrive before the page appears, since OnAppearingAsync reaches through
 * _dataManager.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Maui.Features.FieldOperations.Models;
using TormeVan.Maui.Features.TruckOperations.Models;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Constants;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class SelectFieldPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Per-tab search texts. Each is matched case-insensitively against names in its Update*List
    /// method, is set only by Search, and is cleared each time the page appears.
    /// </summary>
    private string _searchTextClient = string.Empty;
    private string _searchTextField = string.Empty;
    private string _searchTextFarm = string.Empty;
    /// <summary>
    /// Not readonly because OnAttributesReceived chooses it per navigation from the page data type.
    /// ApplySortPressed and the operation handler check it for null, while OnAppearingAsync and the
    /// Update*List methods use it directly.
    /// </summary>
    private IDataManager _dataManager;
    private readonly IFarmObjectSortService _farmObjectSortService;
    private readonly IServiceResolver _serviceResolver;
    private readonly IUserDialogs _userDialogs;

    /// <summary>
    /// CurrentSortFilter, CurrentSortDirection and CurrentList are all computed from the tab, so
    /// changing the tab raises notices for them. The generated OnCurrentTabChanged then rebuilds
    /// the list for that tab.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    [NotifyPropertyChangedFor(nameof(CurrentList))]
    private FieldsTabEnum _currentTab;

    /// <summary>
    /// Setting the client re-evaluates FarmsTabSelectedCommand, which can run only while a client
    /// is selected.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ClientIsSelected))]
    [NotifyCanExecuteChangedFor(nameof(FarmsTabSelectedCommand))]
    private Client _selectedClient;

    /// <summary>
    /// Every list setter notifies CurrentList, so the view refreshes when the shown list is
    /// replaced.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(CurrentList))]
    [ObservableProperty]
    private IEnumerable<Client> _clientsList;

    /// <summary>
    /// Setting the farm re-evaluates FieldsTabSelectedCommand, which can run only while a farm is
    /// selected.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FarmIsSelected))]
    [NotifyCanExecuteChangedFor(nameof(FieldsTabSelectedCommand))]
    private TormeVan.Farm.FarmObjects.Farm _selectedFarm;

    [NotifyPropertyChangedFor(nameof(CurrentList))]
    [ObservableProperty]
    private IEnumerable<TormeVan.Farm.FarmObjects.Farm> _farmsList;

    [ObservableProperty]
    private Field _selectedField;

    /// <summary>
    /// Only a change to null has an effect; see OnSelectedItemChanged.
    /// </summary>
    [ObservableProperty]
    private object _selectedItem;

    [NotifyPropertyChangedFor(nameof(CurrentList))]
    [ObservableProperty]
    private IEnumerable<Field> _fieldsList;

    [ObservableProperty]
    private bool _allowEditing;

    /// <summary>
    /// Each tab keeps its own sort parameter, so switching tabs brings back that tab's ordering.
    /// Replacing any of them re-notifies the current sort values.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    private SortParameter _clientsSortParameter;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    private SortParameter _farmsSortParameter;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentSortFilter))]
    [NotifyPropertyChangedFor(nameof(CurrentSortDirection))]
    private SortParameter _fieldsSortParameter;

    [ObservableProperty]
    private IUnitSettings _unitSettings;

    [ObservableProperty]
    private IEnumerable<SortMethod> _sortFilters;

    /// <summary>
    /// Reads the sort parameter of the shown tab. For example, on the Farms tab after a name sort
    /// is applied, this returns FarmsSortParameter.SortMethod. A tab value outside the three cases
    /// yields the enum default.
    /// </summary>
    public SortMethod CurrentSortFilter => CurrentTab switch
    {
        FieldsTabEnum.Clients => ClientsSortParameter.SortMethod,
        FieldsTabEnum.Farms => FarmsSortParameter.SortMethod,
        FieldsTabEnum.Fields => FieldsSortParameter.SortMethod,
        _ => default
    };

    /// <summary>
    /// Same selection as CurrentSortFilter, with ascending as the fallback for a tab outside the
    /// three cases.
    /// </summary>
    public ListSortDirection CurrentSortDirection => CurrentTab switch
    {
        FieldsTabEnum.Clients => ClientsSortParameter.SortDirection,
        FieldsTabEnum.Farms => FarmsSortParameter.SortDirection,
        FieldsTabEnum.Fields => FieldsSortParameter.SortDirection,
        _ => ListSortDirection.Ascending
    };

    /// <summary>
    /// The typed lists are upcast to IEnumerable&lt;object&gt; so one bound collection serves all
    /// tabs. A tab outside the three cases shows an empty collection.
    /// </summary>
    public IEnumerable<object> CurrentList => CurrentTab switch
    {
        FieldsTabEnum.Clients => ClientsList,
        FieldsTabEnum.Farms => FarmsList,
        FieldsTabEnum.Fields => FieldsList,
        _ => []
    };

    /// <summary>
    /// Backs the CanExecute of FieldsTabSelectedCommand and FarmsTabSelectedCommand.
    /// </summary>
    private bool FarmIsSelected => SelectedFarm is not null;

    private bool ClientIsSelected => SelectedClient is not null;

    public SelectFieldPageViewModel(
        BasePageService basePageService,
        IFarmObjectSortService farmObjectSortService,
        IUnitSettings unitSettings,
        IServiceResolver serviceResolver,
        IUserDialogs userDialogs)
        : base(basePageService)
    {
        _serviceResolver = serviceResolver;
        _farmObjectSortService = farmObjectSortService;
        UnitSettings = unitSettings;
        CurrentTab = FieldsTabEnum.Clients;
        SortFilters = SortControlFilters.NameAndLastModifiedDateFilter;
        // All three tabs start sorted by last-modified date, ascending.
        ClientsSortParameter = new SortParameter(SortMethod.LastModifiedDate, ListSortDirection.Ascending);
        FarmsSortParameter = new SortParameter(SortMethod.LastModifiedDate, ListSortDirection.Ascending);
        FieldsSortParameter = new SortParameter(SortMethod.LastModifiedDate, ListSortDirection.Ascending);
        PageLoaded = true;
        _userDialogs = userDialogs;
    }

    public override Task OnAppearingAsync()
    {
        // Removing each handler before adding it keeps exactly one subscription per collection
        // across repeated appearances. Removing a handler that is not attached does nothing.
        _dataManager.FarmInfo.Clients.CollectionChanged -= ClientsOnCollectionChanged;
        _dataManager.FarmInfo.Clients.CollectionChanged += ClientsOnCollectionChanged;
        _dataManager.FarmInfo.Farms.CollectionChanged -= FarmsOnCollectionChanged;
        _dataManager.FarmInfo.Farms.CollectionChanged += FarmsOnCollectionChanged;
        _dataManager.FarmInfo.Fields.CollectionChanged -= FieldsOnCollectionChanged;
        _dataManager.FarmInfo.Fields.CollectionChanged += FieldsOnCollectionChanged;
        // Clears all three searches so an earlier visit's filter does not carry into this one.
        _searchTextClient = string.Empty;
        _searchTextFarm = string.Empty;
        _searchTextField = string.Empty;
        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        // Unsubscribes while the page is hidden, so changes to the collections no longer rebuild
        // these lists.
        _dataManager.FarmInfo.Clients.CollectionChanged -= ClientsOnCollectionChanged;
        _dataManager.FarmInfo.Farms.CollectionChanged -= FarmsOnCollectionChanged;
        _dataManager.FarmInfo.Fields.CollectionChanged -= FieldsOnCollectionChanged;
        return base.OnDisappearingAsync();
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        // Only SelectFieldPageViewModelAttributes configure the page. Any other object passes
        // straight to the base class.
        if (attributes is not SelectFieldPageViewModelAttributes attr)
            return base.OnAttributesReceived(attributes);

        var allowEditing = attr.AllowEditing;
        AllowEditing = allowEditing;

        // Every later read of clients, farms and fields goes through this manager.
        _dataManager = _serviceResolver.GetDataManager(attr.PageDataType);

        // These first lists are the raw collections, unfiltered and unsorted, posted to the main
        // thread. Later Update*List calls replace them with filtered, sorted sequences.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            ClientsList = _dataManager.FarmInfo.Clients;
            FarmsList = _dataManager.FarmInfo.Farms;
            FieldsList = _dataManager.FarmInfo.Fields;
        });

        //if we are creating load into a field we want to jump into the app at the right place, otherwise we always start from the top.
        var selectedFieldId = attr?.SelectedField?.Id ?? EConstants.DefaultGuid;
        // The farm id comes from the field's ParentId, and the client id comes from its parent
        // farm's ParentId. Any missing link falls back to EConstants.DefaultGuid.
        var selectedFarmId = attr?.SelectedField?.ParentId ?? EConstants.DefaultGuid;
        var selectedClientId = attr?.SelectedField?.ParentFarm?.ParentId ?? EConstants.DefaultGuid;

        var client = _dataManager.FarmInfo.Clients.FirstOrDefault(client => client.Id == selectedClientId);
        var farm = _dataManager.FarmInfo.Farms.FirstOrDefault(farm => farm.Id == selectedFarmId);
        var field = _dataManager.FarmInfo.Fields.FirstOrDefault(field => field.Id == selectedFieldId);

        // The chain is restored and the Fields tab opened only when all three lookups succeed. For
        // example, if the field's farm is no longer in the collection, farm is null and the page
        // starts at Clients.
        if (client is not null && farm is not null && field is not null)
        {
            SelectedClient = client;
            SelectedFarm = farm;
            SelectedField = field;
            CurrentTab = FieldsTabEnum.Fields;
            // If CurrentTab was already Fields, the generated setter skips OnCurrentTabChanged, so
            // the list is rebuilt here for the newly selected farm.
            UpdateFieldsList();
        }
        else
        {
            CurrentTab = FieldsTabEnum.Clients;
        }

        // Remove-then-add prevents a second subscription when attributes are received more than
        // once.
        _dataManager.OperationExecuted -= _masterDataManager_OperationExecuted;
        _dataManager.OperationExecuted += _masterDataManager_OperationExecuted;
        return base.OnAttributesReceived(attributes);
    }

    protected override Task OnAttributesReceivedReversed(object attributes)
    {
        // Handles only add operations handed back by a child page, and refreshes the list for the
        // type of object that was added.
        if (attributes is not FarmOperation { OperationType: FarmOperationType.Add } farmOperation)
            return base.OnAttributesReceivedReversed(attributes);

        switch (farmOperation.FarmObjectType)
        {
            case FarmObjectType.Client:
                UpdateClientsList();
                break;
            case FarmObjectType.Farm:
                UpdateFarmsList();
                break;
            case FarmObjectType.Field:
                UpdateFieldsList();
                break;
        }

        return base.OnAttributesReceivedReversed(attributes);
    }

    partial void OnCurrentTabChanged(FieldsTabEnum value)
    {
        // Rebuilds the newly shown list so it reflects the current parent selection, search text
        // and sort.
        switch (value)
        {
            case FieldsTabEnum.Clients:
                UpdateClientsList();
                break;
            case FieldsTabEnum.Farms:
                UpdateFarmsList();
                break;
            case FieldsTabEnum.Fields:
                UpdateFieldsList();
                break;
        }
    }

    partial void OnSelectedItemChanged(object value)
    {
        // Non-null values are ignored. Clearing the item resets the whole client, farm and field
        // chain.
        if (value is not null)
            return;

        SelectedClient = null;
        SelectedFarm = null;
        SelectedField = null;
    }

    [RelayCommand(CanExecute = nameof(FarmIsSelected))]
    private void FieldsTabSelected() => CurrentTab = FieldsTabEnum.Fields;

    [RelayCommand(CanExecute = nameof(ClientIsSelected))]
    private void FarmsTabSelected() => CurrentTab = FieldsTabEnum.Farms;

    [RelayCommand]
    private void ClientsTabSelected() => CurrentTab = FieldsTabEnum.Clients;

    [RelayCommand]
    private void RowTapped(object selected)
    {
        // The first switch records the tapped object for the current tab. A tapped object of the
        // wrong type ends the command without changing anything.
        switch (CurrentTab)
        {
            case FieldsTabEnum.Clients:
                if (selected is not Client client) return;
                // Choosing a different client drops the farm and field, so no farm from another
                // client stays selected. Tapping the same client again keeps them.
                if (SelectedClient?.Id != client.Id)
                {
                    SelectedFarm = null;
                    SelectedField = null;
                }
                SelectedClient = client;
                break;
            case FieldsTabEnum.Farms:
                if (selected is not TormeVan.Farm.FarmObjects.Farm farm) return;
                SelectedFarm = farm;
                break;
            // A tapped field is handed back through NavigateBackAsync, and the command returns
            // before the tab-advance step.
            case FieldsTabEnum.Fields:
            {
                if (selected is not Field field) return;
                NavigateBackAsync(field);
                return;
            }
        }

        // Advances one tab, from Clients to Farms or from Farms to Fields. Setting CurrentTab
        // rebuilds the target list filtered by the selection just made.
        switch (CurrentTab)
        {
            case FieldsTabEnum.Clients:
                CurrentTab = FieldsTabEnum.Farms;
                return;
            case FieldsTabEnum.Farms:
                CurrentTab = FieldsTabEnum.Fields;
                break;
        }
    }

    [RelayCommand]
    private async Task EditClient(Client client)
    {
        // Opens the client form in edit mode with PageDataType.Current, not the data type this
        // page was opened with.
        await NavigateAsync("ClientFormPage",
            new ClientFormPageViewModelAttributes(PageDataType.Current, FieldOperationFormPageViewModelAction.Edit,
                client));
    }

    [RelayCommand]
    private async Task EditFarm(TormeVan.Farm.FarmObjects.Farm farm)
    {
        // The edited farm's parent is passed as SelectedClient.Id. The Farms tab is reached
        // through a client selection.
        await NavigateAsync("FarmFormPage", new FarmFormPageViewModelAttributes(PageDataType.Current,
            FieldOperationFormPageViewModelAction.Edit, SelectedClient.Id, farm));
    }

    [RelayCommand]
    private async Task EditField(Field field)
    {
        // The edited field's parent is passed as SelectedFarm.Id, taken from the current farm
        // selection.
        await NavigateAsync("FieldFormPage", new FieldFormPageViewModelAttributes(PageDataType.Current,
            FieldOperationFormPageViewModelAction.Edit, SelectedFarm.Id, field));
    }

    [RelayCommand]
    private async Task ViewUnloads(Field field)
    {
        // The filter carries only the field; the other three slots are null.
        var farmInfoFilter = new FarmInfoFilter(null, null, field, null);
        // GroupUnloadsByTruckload chooses the truckload-grouped page or the flat unload page. Both
        // pages receive the same attributes.
        if (VelmezoSavedProperties.GroupUnloadsByTruckload)
        {
            await NavigateAsync("TruckloadSelectPage",
                new UnloadSelectPageViewModelAttributes(PageDataType.Current, false, false, farmInfoFilter));
        }
        else
        {
            await NavigateAsync("UnloadSelectPage",
                new UnloadSelectPageViewModelAttributes(PageDataType.Current, false, false, farmInfoFilter));
        }

        await Task.CompletedTask;
    }

    [RelayCommand]
    private async Task Add()
    {
        // Each form opens in add mode with no object. The farm and field forms get their parent id
        // from the current selection. A returned add operation arrives through
        // OnAttributesReceivedReversed or OperationExecuted, which refresh the list.
        switch (CurrentTab)
        {
            case FieldsTabEnum.Clients:
                await NavigateAsync("ClientFormPage",
                    new ClientFormPageViewModelAttributes(PageDataType.Current,
                        FieldOperationFormPageViewModelAction.Add, null));
                break;
            case FieldsTabEnum.Farms:
                await NavigateAsync("FarmFormPage",
                    new FarmFormPageViewModelAttributes(PageDataType.Current,
                        FieldOperationFormPageViewModelAction.Add, SelectedClient.Id, null));
                break;
            case FieldsTabEnum.Fields:
                await NavigateAsync("FieldFormPage",
                    new FieldFormPageViewModelAttributes(PageDataType.Current,
                        FieldOperationFormPageViewModelAction.Add, SelectedFarm.Id, null));
                break;
        }
    }

    [RelayCommand]
    private async Task Search()
    {
        PromptResult promptResult;

        // The prompt text depends on the tab. The farm and field prompts format in the selected
        // client's name and, for fields, the selected farm's name.
        switch (CurrentTab)
        {
            case FieldsTabEnum.Clients:

                promptResult = await _userDialogs.PromptAsync(ResourceStrings.ClientSearchPrompt, "Search", null, null, "");

                // Only a confirmed prompt stores the new text and rebuilds the list. Cancelling
                // keeps the previous filter.
                if (promptResult.Ok)
                {
                    _searchTextClient = promptResult.Text;
                    UpdateClientsList();
                }

                break;

            case FieldsTabEnum.Farms:

                promptResult = await _userDialogs.PromptAsync(
                    string.Format(ResourceStrings.FarmSearchPrompt, SelectedClient.Name),
                    "Search", null, null, "");

                if (promptResult.Ok)
                {
                    _searchTextFarm = promptResult.Text;
                    UpdateFarmsList();
                }

                break;

            case FieldsTabEnum.Fields:

                promptResult = await _userDialogs.PromptAsync(
                    string.Format(ResourceStrings.FieldSearchPrompt, SelectedClient.Name, SelectedFarm.Name), "Search",
                    null, null, "");

                if (promptResult.Ok)
                {
                    _searchTextField = promptResult.Text;
                    UpdateFieldsList();
                }

                break;
        }
    }

    [RelayCommand]
    private void ApplySortPressed(SortParameter sortParameter)
    {
        // Ignored until a data manager has been resolved, because the Update*List methods read
        // from it.
        if (_dataManager is null)
            return;
        switch (CurrentTab)
        {
            case FieldsTabEnum.Clients:
                // Copies the values into a new SortParameter, so the stored parameter is a
                // separate object from the one the view passed. Setting it also raises the current
                // sort notifications.
                ClientsSortParameter = new SortParameter(sortParameter.SortMethod, sortParameter.SortDirection);
                UpdateClientsList();
                break;
            case FieldsTabEnum.Farms:
                FarmsSortParameter = new SortParameter(sortParameter.SortMethod, sortParameter.SortDirection);
                UpdateFarmsList();
                break;
            case FieldsTabEnum.Fields:
                FieldsSortParameter = new SortParameter(sortParameter.SortMethod, sortParameter.SortDirection);
                UpdateFieldsList();
                break;
        }
    }

    /// <summary>
    /// Any kind of change to a source collection rebuilds the whole filtered, sorted list for that
    /// type.
    /// </summary>
    private void FieldsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateFieldsList();

    private void FarmsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateFarmsList();

    private void ClientsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateClientsList();


    /// <summary>
    /// Keeps lists and selections consistent after a pending operation runs against the data
    /// manager.
    /// </summary>
    private void _masterDataManager_OperationExecuted(object sender, OperationExecutedEventArgs operationArgs)
    {
        if (_dataManager is null)
            return;

        // Only events raised on the main thread are handled. Events from other threads are dropped
        // without marshalling.
        if (MainThread.IsMainThread)
        {
            IFarmOperation farmOperation;
            // Continues only for successful farm operations.
            if (operationArgs.Result != PendingOperationResult.Success ||
                operationArgs.Operation is not IFarmOperation)
            {
                return;
            }

            farmOperation = (IFarmOperation)operationArgs.Operation;

            // Only add, delete and edit operations affect the lists or selections.
            if (farmOperation.OperationType != FarmOperationType.Add &&
                farmOperation.OperationType != FarmOperationType.Delete &&
                farmOperation.OperationType != FarmOperationType.Edit)
            {
                return;
            }

            switch (farmOperation.FarmObjectType)
            {
                case FarmObjectType.Field:

                    // The list is rebuilt before the selection changes. It is filtered by
                    // SelectedFarm, which this branch does not modify.
                    UpdateFieldsList();

                    switch (farmOperation.OperationType)
                    {
                        // A new field is selected only if it belongs to the selected farm. A
                        // deleted field clears the selection only if it was the selected one.
                        case FarmOperationType.Add when farmOperation.Field.ParentId == SelectedFarm?.Id:
                            SelectedField = farmOperation.Field;
                            break;
                        case FarmOperationType.Delete when farmOperation.Field.Id == SelectedField?.Id:
                            SelectedField = null;
                            break;
                        // An edit clears the selection only when the selected field moved to
                        // another farm. For example, field X under farm F1 is re-parented to F2
                        // while F1 is selected: SelectedField becomes null, and the rebuilt list
                        // no longer contains X.
                        case FarmOperationType.Edit when farmOperation.Field.Id == SelectedField?.Id &&
                                                         farmOperation.Field.ParentId != SelectedFarm?.Id:
                            SelectedField = null;
                            break;
                    }

                    break;

                case FarmObjectType.Farm:

                    UpdateFarmsList();

                    switch (farmOperation.OperationType)
                    {
                        // Farm selection follows the same rules as fields, one level up, keyed on
                        // the parent client.
                        case FarmOperationType.Add when farmOperation.Farm.ParentId == SelectedClient?.Id:
                            SelectedFarm = farmOperation.Farm;
                            break;
                        case FarmOperationType.Delete when farmOperation.Farm.Id == SelectedFarm?.Id:
                            SelectedFarm = null;
                            break;
                        case FarmOperationType.Edit when farmOperation.Farm.Id == SelectedFarm?.Id &&
                                                         farmOperation.Farm.ParentId != SelectedClient?.Id:
                            SelectedFarm = null;
                            break;
                    }

                    break;

                case FarmObjectType.Client:

                    UpdateClientsList();

                    switch (farmOperation.OperationType)
                    {
                        // A new client is selected whatever the current selection is. A deleted
                        // client clears the selection only if it was selected. Client edits leave
                        // the selection as it is.
                        case FarmOperationType.Add:
                            SelectedClient = farmOperation.Client;
                            break;
                        case FarmOperationType.Delete when farmOperation.Client.Id == SelectedClient?.Id:
                            SelectedClient = null;
                            break;
                    }

                    break;
            }
        }
    }

    private void UpdateClientsList()
    {
        // Matches are case-insensitive substrings of the name. For example, the search "north"
        // keeps "North Ridge" and "Upnorth". The sort service then orders the matches by the
        // Clients tab's method and direction.
        var sorted = _farmObjectSortService.SortClients(
            _dataManager.FarmInfo.Clients.Where(client =>
                client.Name.Contains(_searchTextClient, StringComparison.InvariantCultureIgnoreCase)),
            ClientsSortParameter.SortMethod, ClientsSortParameter.SortDirection);
        // The assignment is posted to the main thread, because collection-change events may call
        // this from elsewhere.
        MainThread.InvokeOnMainThreadAsync(() => ClientsList = sorted);
    }

    private void UpdateFarmsList()
    {
        // Only farms whose ParentId equals SelectedClient's Id are listed; none when no client is selected.
        var sorted = _farmObjectSortService.SortFarms(
            _dataManager.FarmInfo.Farms
                .Where(farm => farm.ParentId == SelectedClient?.Id)
                .Where(farm => farm.Name.Contains(_searchTextFarm, StringComparison.InvariantCultureIgnoreCase)),
            FarmsSortParameter.SortMethod, FarmsSortParameter.SortDirection);
        // Assigned on the main thread, like the clients list, which raises the CurrentList notice.
        MainThread.InvokeOnMainThreadAsync(() => FarmsList = sorted);
    }

    private void UpdateFieldsList()
    {
        // Only fields whose ParentId equals SelectedFarm's Id are listed; none when no farm is selected.
        var sorted = _farmObjectSortService.SortFields(
            _dataManager.FarmInfo.Fields
                .Where(field => field.ParentId == SelectedFarm?.Id)
                .Where(field => field.Name.Contains(_searchTextField, StringComparison.InvariantCultureIgnoreCase)),
            FieldsSortParameter.SortMethod, FieldsSortParameter.SortDirection);
        // Assigned on the main thread, like the other lists.
        MainThread.InvokeOnMainThreadAsync(() => FieldsList = sorted);
    }
}
