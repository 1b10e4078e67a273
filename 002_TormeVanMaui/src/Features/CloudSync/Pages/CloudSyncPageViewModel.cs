/*
 * View model for the cloud sync page. It signs a user into the cloud service, sends local
 * controller data for the cart chosen in saved properties, pulls cloud changes back as pending
 * operations, syncs parameters, and then polls the sync status on a timer. A sync run goes through
 * checksums, a transform of local data, CartSync, and then queuing: farm operations go to the
 * pending-operation manager and archived ones are queued archive by archive. After that the timer
 * polls SyncStatus until it gets a final status, which UpdateStatus writes into the saved cart
 * record. Event handlers are added in OnAppearingAsync and removed in OnDisappearingAsync, so
 * those two lists must stay matched.
 */
#nullable enable
using System.Timers;
using static System.Enum;
using Acr.UserDialogs;
using Common.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.RestClient;
using TormeVan.Cloud.Responses;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Maui.Utils;
using TormeVan.Core.Archives.Services;
using TormeVan.Farm.PendingOperations;
using RenviRio.Communication;
using Microsoft.Maui.Graphics;
using Common.Tools;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Newtonsoft.Json.Linq;
using System.Net;
using Timer = System.Timers.Timer;

namespace TormeVan.Maui.Features.CloudSync.Pages;

public partial class CloudSyncPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Fallback address used by BaseUrl when no saved override is set; ForgotUrl is also built from
    /// it.
    /// </summary>
    private const string CodeBaseUrl = "https://cloud.example";

    /// <summary>The cloud client's address: the saved override when set.</summary>
    private string BaseUrl => string.IsNullOrEmpty(VelmezoSavedProperties.CloudBaseUrlOverride) ? CodeBaseUrl : VelmezoSavedProperties.CloudBaseUrlOverride;

    /// <summary>
    /// Because this is a compile-time constant, it is built from CodeBaseUrl and not from BaseUrl,
    /// so a saved address override never changes the forgot-password link.
    /// </summary>
    private const string ForgotUrl = CodeBaseUrl + "/authentication";

    /// <summary>
    /// Created stopped with a one-second first interval; only the two sync commands start it, after
    /// a sync run completes, and its Elapsed handler lengthens the interval on every tick.
    /// </summary>
    private readonly Timer _checkSyncStatusTimer = new(1000);
    /// <summary>
    /// Number of status polls since the timer was started; it sets the next interval and is reset
    /// to 0 once a final status is reached.
    /// </summary>
    private int _checkStatusCounter = 0;

    private readonly ILog _logger;
    private readonly IOperationModeManager _operationModeManager;
    private readonly IPendingOperationManager _pendingOperationManager;
    private readonly IPendingOperationQueuer _archivePendingOperationQueuer;
    private readonly IUserDialogs _userDialogs;
    private readonly ICloudRestService _cloudRestService;
    private readonly ITransformerService _transformerService;
    private readonly ICreateArchiveService _createArchiveService;
    private readonly IArchiveDataManager _archiveDataManager;
    /// <summary>
    /// Taken once at construction from the saved cart dictionary and left null when the selected
    /// guid has no entry; the SelectedCart property reads saved properties again on every access
    /// instead.
    /// </summary>
    private CartInformation? _selectedCart;

    private readonly IHasInternetService _hasInternetService;

    private readonly IDeviceConnection _deviceConnection;

    /// <summary>
    /// new implementation of logic from pusher manager.
    ///
    /// this all should go outside of the viewmodel,
    /// but this will allow us to make the most minor
    /// amount of changes for now
    /// </summary>
    private readonly IPusherService _pusherService;
    
    /// <summary>
    /// Only the timer's Elapsed handler is attached here, once for the object's lifetime;
    /// page-scoped events are attached in OnAppearingAsync so that they can be detached when the
    /// page goes away.
    /// </summary>
    public CloudSyncPageViewModel(
        ILogProvider logProvider,
        IOperationModeManager operationModeManager,
        BasePageService basePageService,
        IPendingOperationManager pendingOperationManager,
        IUserDialogs userDialogs,
        ICloudRestService cloudRestService,
        ITransformerService transformerService,
        IServiceResolver serviceResolver,
        IHasInternetService hasInternetService,
        ICreateArchiveService createArchiveService,
        IArchiveDataManager archiveDataManager,
        IPusherService pusherService,
        IDeviceConnection deviceConnection
    ) : base(basePageService)
    {
        _logger = logProvider.GetLogger<CloudSyncPageViewModel>();
        _operationModeManager = operationModeManager;
        _pendingOperationManager = pendingOperationManager;
        _userDialogs = userDialogs;
        _cloudRestService = cloudRestService;
        _transformerService = transformerService;
        _createArchiveService = createArchiveService;
        _archiveDataManager = archiveDataManager;
        _deviceConnection = deviceConnection;
        _pusherService = pusherService;

        // TryGetValue leaves _selectedCart null instead of throwing when the saved selected guid
        // is not a key of CartIds.
        if (VelmezoSavedProperties.CartIds.TryGetValue(
                VelmezoSavedProperties.SelectedCartGuid,
                out var selectedCart))
        {
            _selectedCart = selectedCart;
        }

        _hasInternetService = hasInternetService;
        // Archive operations get their own queuer, resolved for PageDataType.Archive, separate
        // from _pendingOperationManager, which takes the farm operations.
        _archivePendingOperationQueuer = serviceResolver.GetPendingOperationQueuer(PageDataType.Archive);
        _checkSyncStatusTimer.Elapsed += CheckSyncStatusTimerOnElapsed;
    }

    /// <summary>
    /// Detaches the three handlers attached in OnAppearingAsync, so repeated appear/disappear
    /// cycles do not stack duplicate handlers. If removal throws, the exception is written out and
    /// rethrown, and the base method is not reached.
    /// </summary>
    public override Task OnDisappearingAsync()
    {
        try
        {
            Console.WriteLine("[PusherService] starting");
            _deviceConnection.ConnectionStatusChanged -= DeviceConnectionOnConnectionStatusChanged;
            _cloudRestService.UnsuccessfulResponseReceived -= CloudRestServiceOnUnsuccessfulResponseReceived;
            _operationModeManager.PropertyChanged -= operationModeManager_PropertyChanged;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[PusherService] {ex}");
            throw;
        }

        return base.OnDisappearingAsync();
    }

    public override async Task OnAppearingAsync()
    {
        if (SelectedCart is null)
        {
            _userDialogs.Alert(ResourceStrings.CloudRestServiceSyncCartNeverConnected);
            await NavigateBackAsync(null, false);
        }

        // These three subscriptions must match the removals in OnDisappearingAsync one for one.
        _deviceConnection.ConnectionStatusChanged += DeviceConnectionOnConnectionStatusChanged;
        _cloudRestService.UnsuccessfulResponseReceived += CloudRestServiceOnUnsuccessfulResponseReceived;
        _operationModeManager.PropertyChanged += operationModeManager_PropertyChanged;

        // Assigning HasInternet runs OnHasInternetChanged, which re-evaluates the CanExecute state
        // of the internet-dependent commands.
        HasInternet = await _hasInternetService.CheckForInternetConnection();

        // LoggedIn and SelectedCart are computed from saved properties and have no change
        // notification of their own, so they are raised here to refresh the bindings when the page
        // shows.
        OnPropertyChanged(nameof(LoggedIn));
        OnPropertyChanged(nameof(SelectedCart));

        
        // Command availability is re-evaluated on the main thread because bound controls react to
        // CanExecuteChanged.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            RegisterCommand.NotifyCanExecuteChanged();
            LoginCommand.NotifyCanExecuteChanged();
            ForceSyncDeviceToCloudCommand.NotifyCanExecuteChanged();
            SyncDeviceToCloudCommand.NotifyCanExecuteChanged();
            SyncParametersCommand.NotifyCanExecuteChanged();
        });
    }

    /// <summary>
    /// Turns a failed cloud response into an alert. The title is the status code's enum name, e.g.
    /// 401 gives "Unauthorized", and the message starts as a generic resource string that some
    /// codes replace.
    /// </summary>
    private void CloudRestServiceOnUnsuccessfulResponseReceived(object? sender, SyvofenCloudResponse e)
    {
        try
        {
            Console.WriteLine("[PusherService] Started");
            var message = ResourceStrings.CloudRestServiceUnsuccessfulResponseMessage;
            var statusCode = e.StatusCode.ToString();

            Console.WriteLine("[PusherService] " + e.JsonResponse);

            switch (e.StatusCode)
            {
                // A 401 clears the stored bearer token, so LoggedIn turns false; raising it
                // switches the page back to the logged-out view.
                case HttpStatusCode.Unauthorized:
                    message = ResourceStrings.CloudRestServiceUnsuccessfulResponseUnauthorizedMessage;
                    VelmezoSavedProperties.CloudBearerToken = string.Empty;
                    OnPropertyChanged(nameof(LoggedIn));
                    break;
                case HttpStatusCode.Forbidden:
                // For 403 and 404 the body is parsed as a JSON object, and its "message" value,
                // when present, replaces the default text. A body that is not a JSON object makes
                // JObject.Parse throw, and the catch logs it without showing any alert.
                case HttpStatusCode.NotFound:

                    if (JObject.Parse(e.JsonResponse).TryGetValue("message", out var messageText))
                    {
                        message = messageText?.ToString();
                    }
                    break;
            }

            // The alert task is not awaited because this event handler is synchronous; the handler
            // returns as soon as the dialog is requested.
            _userDialogs.AlertAsync(new AlertConfig
            {
                Title = statusCode,
                Message = message
            });
        }
        catch (Exception ex)
        {
            _logger.Error("Error while Syncing to Cloud:" + ex);
            Console.WriteLine("[PusherService] Cloud rest service failed " + ex.Message);
        }
    }

    /// <summary>
    /// The connected flag is ignored; every status change triggers a fresh internet check, and the
    /// assignment refreshes command availability through OnHasInternetChanged.
    /// </summary>
    private async void DeviceConnectionOnConnectionStatusChanged(object? sender, bool connected)
    {
        HasInternet = await _hasInternetService.CheckForInternetConnection();
    }

    /// <summary>
    /// Timer tick that polls the cloud sync status until it reports Success, Failed or Partial
    /// Sync, showing a toast for the two non-success results.
    /// </summary>
    private async void CheckSyncStatusTimerOnElapsed(object? sender, ElapsedEventArgs e)
    {
        try
        {
        // If this call throws, the counter is not incremented and the timer is not stopped, so the
        // next tick simply retries at the current interval.
        var statusResponse = await _cloudRestService.SyncStatus();

        _checkStatusCounter++;

        if (sender is Timer t) //keep pinging with extended intervals
        {
            // Each tick sets the next wait to counter × 1000 ms. Ticks land at 1 s, 2 s, 4 s, 7 s
            // and so on, and the 20th tick comes about 191 s after Start (1 + 1 + 2 + … + 19
            // seconds).
            t.Interval = 1000 * _checkStatusCounter;
            _logger.Debug($"sync status is still not Success / Failed. increase interval to {t.Interval} ms");

            if (_checkStatusCounter >= 20)
            {
                // After 20 polls, the status is forced to Failed, so polling ends with the failure
                // toast even if the cloud never gave a final answer.
                statusResponse.Status = "Failed";
            }
        }

        // Any other status, such as an in-progress value, returns early and leaves the timer
        // running for another poll.
        if (!new[] { "Success", "Failed", "Partial Sync" }.Contains(statusResponse.Status))
        {
            return;
        }
        
        // The status is saved before the timer stops and the counter resets, so the next Start
        // begins counting again from 1.
        UpdateStatus(statusResponse.Status, statusResponse.StatusDate);
        _checkSyncStatusTimer.Stop();
        _checkStatusCounter = 0;

        // Success needs no toast here because UpdateStatus has already raised LastSync and
        // LastSyncColor; only Failed (red) and Partial Sync (orange) are shown.
        switch (statusResponse.Status)
        {
            case "Failed":
                _userDialogs.Toast(new ToastConfig(ResourceStrings.CloudRestServiceSyncFailedMessage)
                {
                    BackgroundColor =  EColors.FailRed,
                    MessageTextColor = System.Drawing.Color.WhiteSmoke,
                    Duration = TimeSpan.FromSeconds(5),
                });
                break;
            case "Partial Sync":
                _userDialogs.Toast(new ToastConfig(ResourceStrings.CloudRestServiceSyncPartialMessage)
                {
                    BackgroundColor = EColors.WarningOrange,
                    MessageTextColor = System.Drawing.Color.WhiteSmoke,
                    Duration = TimeSpan.FromSeconds(5),
                });
                break;
        }
        }
        catch (Exception ex)
        {
            // Any exception from the poll or the toasts is only logged, and the timer's state is
            // not otherwise touched here.
            _logger.Error("Error while checking sync status:" + ex);
        }
    }

    /// <summary>
    /// Writes the status, and the date when the status is Success, into the saved record of the
    /// selected cart. It does nothing when the selected guid is not in CartIds.
    /// </summary>
    private void UpdateStatus(string status, DateTime statusDateTime)
    {
        var cartIds = VelmezoSavedProperties.CartIds;
        if (!cartIds.ContainsKey(VelmezoSavedProperties.SelectedCartGuid))
        {
            return;
        }

        var updateToCart = cartIds[VelmezoSavedProperties.SelectedCartGuid];
        updateToCart.LastCloudSyncStatus = status;
        if (status.Equals("Success"))
        {
            // The date is only taken on Success and converted to local time; LastSync renders it,
            // and the sync commands call ToUniversalTime on it to ask for checksums since the last
            // successful sync.
            updateToCart.LastCloudSyncDateTime = statusDateTime.ToLocalTime();
        }

        //5/22/2024 - BEWARE: the type CartIds is lazy, so you must reset the object to retrigger the private setter
        //otherwise it will not save properly per sheer jibberish logic. sets on custom types are dumb.
        cartIds[VelmezoSavedProperties.SelectedCartGuid] = updateToCart;
        VelmezoSavedProperties.CartIds = cartIds;

        // LastSync can only change when a Success date was stored, but the colour depends on every
        // status, so LastSyncColor is always raised.
        if (status.Equals("Success"))
        {
            OnPropertyChanged(nameof(LastSync));
        }

        OnPropertyChanged(nameof(LastSyncColor));
    }

    /// <summary>
    /// Reacts only to changes of IsConnectedAsMaster, which is what IsMaster and the
    /// RestoreParameters CanExecute check read; other property names are ignored.
    /// </summary>
    private void operationModeManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(IConnectionValidator.IsConnectedAsMaster))
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged(nameof(IsMaster));
                RestoreParametersCommand.NotifyCanExecuteChanged();
            });
        }
    }

    #region Properties

    /// <summary>
    /// CommunityToolkit generates a public Email property from this field, with the OnEmailChanged
    /// hook below.
    /// </summary>
    [ObservableProperty]
    private string _email;

    [ObservableProperty]
    private string _password;

    [ObservableProperty]
    private bool _isBusyWithSync;

    [ObservableProperty]
    private bool _isBusyWithForceSync;

    [ObservableProperty]
    private bool _isBusyWithParameters;

    /// <summary>
    /// Besides gating Login through HasInternetAndFieldsSet, this is the CanExecute check of
    /// SyncParametersCommand.
    /// </summary>
    [ObservableProperty]
    private bool _hasInternet;

    /// <summary>
    /// Login availability depends on Email being non-blank, so each edit re-evaluates it.
    /// </summary>
    partial void OnEmailChanged(string value)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            LoginCommand.NotifyCanExecuteChanged();
        });
    }

    /// <summary>
    /// Same re-evaluation as for Email, since Password is also part of HasInternetAndFieldsSet.
    /// </summary>
    partial void OnPasswordChanged(string value)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            LoginCommand.NotifyCanExecuteChanged();
        });
    }

    /// <summary>
    /// Refreshes every command whose availability can depend on connectivity, the same set that
    /// OnAppearingAsync refreshes.
    /// </summary>
    partial void OnHasInternetChanged(bool value)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            RegisterCommand.NotifyCanExecuteChanged();
            LoginCommand.NotifyCanExecuteChanged();
            ForceSyncDeviceToCloudCommand.NotifyCanExecuteChanged();
            SyncDeviceToCloudCommand.NotifyCanExecuteChanged();
            SyncParametersCommand.NotifyCanExecuteChanged();
        });
    }

    public static string ForgotPasswordUrl => ForgotUrl;

    /// <summary>
    /// Logged in means only that a non-empty bearer token is saved; nothing raises this
    /// automatically, so login, logout and the 401 handler raise it themselves.
    /// </summary>
    public bool LoggedIn =>       ! string.IsNullOrEmpty(VelmezoSavedProperties.CloudBearerToken);
    public string LoggedInEmail => VelmezoSavedProperties.CloudUserEmail;

    /// <summary>
    /// Read straight from the mode manager; operationModeManager_PropertyChanged raises it when the
    /// master connection changes.
    /// </summary>
    public bool IsMaster => _operationModeManager.IsConnectedAsMaster;

    /// <summary>
    /// I have tried to add the OnCartSaved binding so many times but
    /// didn't work. Now a new more complex way works, use it to trigger
    /// SelectedCart to be updated/notified to UI
    // Dev Notes 4/9/2024
    // When using the above comment method with OnCartSaved and the event handled, 
    // this does not trigger updates on the UI despite the Property being called. 
    // It seems there isn't an OnPropertyChanged("SelectedCart") that can be 
    // called in the event handler that will update the UI. Each time I have 
    // selected the cart and bounced nav-panel. The labels don't update until 
    // we rebuild or resize the window.
    // Bind the Labels and Button to a BindingContext="{x:Reference PageViewModel}"
    // where PageViewModel follows 
    // x:DataType="vm:CloudSyncPageViewModel"
    // x:Name="PageViewModel"
    // Give this the ability to change the page model and also tell UI to refresh
    /// </summary>
    public CartInformation SelectedCart => VelmezoSavedProperties.CartIds.ContainsKey(VelmezoSavedProperties.SelectedCartGuid) ? VelmezoSavedProperties.CartIds[VelmezoSavedProperties.SelectedCartGuid] : new CartInformation();

    /// <summary>
    /// DateTime.MinValue marks a cart that has never synced successfully and renders as "Never";
    /// otherwise the invariant culture gives a fixed "MM/dd/yyyy HH:mm:ss" layout whatever the
    /// device locale.
    /// </summary>
    public string LastSync => SelectedCart.LastCloudSyncDateTime == DateTime.MinValue
        ? "Never"
        : SelectedCart.LastCloudSyncDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Only "Success" and "Partial Sync" have their own colours; "Failed", "Never", null or any
    /// other value all fall to red.
    /// </summary>
    public Color LastSyncColor =>
        SelectedCart.LastCloudSyncStatus switch
        {
            "Success" => Colors.Green,
            "Partial Sync" => Colors.Orange,
            _ => Colors.Red
        };

    #endregion Properties

    #region Actions

    /// <summary>
    /// Login can run only with a non-blank email and password and a positive internet check;
    /// whitespace-only input counts as blank.
    /// </summary>
    public bool HasInternetAndFieldsSet => !string.IsNullOrWhiteSpace(Email) &&
                                           !string.IsNullOrWhiteSpace(Password) &&
                                           HasInternet;

    private bool _hidePassword = true;

    /// <summary>
    /// ShowPasswordIcon is derived from the same field, so the setter raises it along with
    /// HidePassword.
    /// </summary>
    public bool HidePassword
    {
        get => _hidePassword;
        private set
        {
            _hidePassword = value;
            OnPropertyChanged(nameof(HidePassword));
            OnPropertyChanged(nameof(ShowPasswordIcon));
        }
    }

    /// <summary>
    /// On success, the email and logged-in bindings are refreshed and a sync starts at once; on
    /// failure, the service's message is shown as a red toast on the main thread.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasInternetAndFieldsSet))]
    async Task Login()
    {
        _logger.Info("Logging into cloud on " + BaseUrl);
        var loginResult = await _cloudRestService.Login(Email, Password);

        if (loginResult.Success)
        {
            OnPropertyChanged(nameof(LoggedInEmail));
            OnPropertyChanged(nameof(LoggedIn));
            await AutoSyncAfterLogin();
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.Toast(new ToastConfig(loginResult.Message)
                {
                    BackgroundColor = EColors.FailRed,
                    MessageTextColor = System.Drawing.Color.WhiteSmoke,
                    Duration = TimeSpan.FromSeconds(5),
                });
            });
        }
    }

    /// <summary>
    /// Clears the saved token, channel name and email, then marks the selected cart's status
    /// "Never". The stored sync date is kept, because UpdateStatus only writes dates on Success,
    /// but the status colour turns red.
    /// </summary>
    [RelayCommand]
    private void Logout()
    {
        _logger.Info("Logging out of cloud profile");
        VelmezoSavedProperties.CloudBearerToken = string.Empty;
        VelmezoSavedProperties.CloudPrivateChannelName = string.Empty;
        VelmezoSavedProperties.CloudUserEmail = string.Empty;

        UpdateStatus("Never", DateTime.MinValue);

        OnPropertyChanged(nameof(LoggedIn));
    }

    /// <summary>
    /// Incremental sync: only data changed since the cart's last successful sync (in UTC) is
    /// compared and sent. A missing cart shows an alert and stops before any cloud call.
    /// </summary>
    [RelayCommand]
    async Task SyncDeviceToCloud()
    {
        if (!VelmezoSavedProperties.CartIds.ContainsKey(VelmezoSavedProperties.SelectedCartGuid))
        {
            await _userDialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.NoOfflineCartSelected,
                Message = string.Format(ResourceStrings.NoOfflineCartSelectedMessage, "Sync")
            });
            return;
        }

        try
        {
            IsBusyWithSync = true;

            _logger.Info("[PusherService]Cloud data sync process started");
            Console.WriteLine("[PusherService]Cloud data sync process started");
            var checksumResponse = await _cloudRestService.Checksums(SelectedCart.LastCloudSyncDateTime.ToUniversalTime());
            _logger.Info("Done Retrieving checksums from cloud");
            Console.WriteLine("[PusherService]Done Retrieving checksums from cloud");

            // A null checksum or sync response skips the remaining steps, but the run still counts
            // as done and the status timer is started.
            if (checksumResponse is not null)
            {
                _logger.Info("Transforming local changes to Cloud compatible types");
                Console.WriteLine("[PusherService]Transforming local changes to Cloud compatible types");
                _transformerService.InitializeTransformationService();
                var dataSyncContainer =
                    await _transformerService.TransformControllerDataToCloudDataSyncContainer(
                        checksumResponse, 
                        SelectedCart.LastCloudSyncDateTime.ToUniversalTime()
                        );
                _logger.Info("Syncing local changes to cloud and retrieving changes from cloud not local");
                Console.WriteLine("[PusherService]Syncing local changes to cloud and retrieving changes from cloud not local");
                var syncResponse = await _cloudRestService.CartSync(dataSyncContainer);
                if (syncResponse is not null)
                {
                    _logger.Info("Convert cloud response into Pending operations");
                    Console.WriteLine("[PusherService]Convert cloud response into Pending operations");
                    var pendingOperations = _transformerService.TransformFarmDataFromCloudToPendingOperations(syncResponse).ToList();
                    // The confirmation alert is shown only when the cloud sent back farm changes.
                    if (pendingOperations.Count != 0)
                    {
                        await _pendingOperationManager.QueueOperations(pendingOperations.ToList());
                        
                        await _userDialogs.AlertAsync(new AlertConfig
                        {
                            Title = ResourceStrings.ChangesWillBeQueued,
                            Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
                        });
                    }

                    // Execute permission is granted after queuing and on every non-null response,
                    // even when no farm operations were queued.
                    _pendingOperationManager.GrantExecutePermission();

                    // Each archive container is handled in turn. Its archive is created if missing
                    // and made current on the data manager before that container's operations are
                    // queued.
                    var archivePendingOperationsContainers = _transformerService.TransformArchivedCloudTransactionsToArchivePendingOperationsContainer(syncResponse);
                    foreach (var container in archivePendingOperationsContainers)
                    {
                        var archive = await _createArchiveService.CreateIfNotExist(container.ArchiveDateTime);
                        _archiveDataManager.SetArchive(archive);

                        await _archivePendingOperationQueuer.QueueOperations(container.PendingOperations);
                    }
                }
            }
            _logger.Info("Sync Done");
            Console.WriteLine("[PusherService]Sync completed");

            IsBusyWithSync = false;
            // Polling starts only after a run that did not throw; the catch below clears the busy
            // flag without starting the timer.
            _checkSyncStatusTimer.Start();
        }
        catch (Exception ex)
        {
            IsBusyWithSync = false;
            _logger.Info("Sync failed: " + ex.Message);
            Console.WriteLine("[PusherService] Sync failed: Message:  " + ex.Message+" \\n StackTrace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Full sync: Checksums and the transform are called without a date, so the comparison is not
    /// limited to changes since the last sync.
    /// </summary>
    [RelayCommand]
    async Task ForceSyncDeviceToCloud()
    {
        if (!VelmezoSavedProperties.CartIds.ContainsKey(VelmezoSavedProperties.SelectedCartGuid))
        {
            await _userDialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.NoOfflineCartSelected,
                Message = string.Format(ResourceStrings.NoOfflineCartSelectedMessage, "Force Sync")
            });
            return;
        }
        try
        {
            IsBusyWithForceSync = true;
            _logger.Info("Cloud force data sync process started");
            var checksumResponse = await _cloudRestService.Checksums();
            _logger.Info("Done Retrieving ALL checksums from cloud");

            if (checksumResponse is not null)
            {
                _logger.Info("Transforming local changes to Cloud compatible types");
                _transformerService.InitializeTransformationService();
                var dataSyncContainer =
                    await _transformerService.TransformControllerDataToCloudDataSyncContainer(checksumResponse);
                _logger.Info("Force Syncing local changes to cloud and retrieving changes from cloud not local");
                var syncResponse = await _cloudRestService.CartSync(dataSyncContainer);
                if (syncResponse is not null)
                {
                    _logger.Info("Convert cloud response into Pending operations");
                    var pendingOperations = _transformerService.TransformFarmDataFromCloudToPendingOperations(syncResponse).ToList();

                    if (pendingOperations.Any())
                    {
                        // Unlike the incremental sync, permission is granted before queuing, and
                        // only when there are farm operations to queue.
                        _pendingOperationManager.GrantExecutePermission();
                        await _pendingOperationManager.QueueOperations(pendingOperations.ToList());
                        await _userDialogs.AlertAsync(new AlertConfig
                        {
                            Title = ResourceStrings.ChangesWillBeQueued,
                            Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
                        });
                    }

                    var archivePendingOperationsContainers = _transformerService.TransformArchivedCloudTransactionsToArchivePendingOperationsContainer(syncResponse);

                    foreach (var container in archivePendingOperationsContainers)
                    {
                        var archive = await _createArchiveService.CreateIfNotExist(container.ArchiveDateTime);
                        _archiveDataManager.SetArchive(archive);

                        await _archivePendingOperationQueuer.QueueOperations(container.PendingOperations);
                    }
                }
            }

            _logger.Info("[PusherService] Sync Done");

            IsBusyWithForceSync = false;
            _checkSyncStatusTimer.Start();
        }
        catch (Exception ex)
        {
            IsBusyWithForceSync = false;
            _logger.Info("Sync failed: " + ex.Message);
            Console.WriteLine("[PusherService] Sync failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Opens the registration page in the platform's preferred browser instead of registering in
    /// the app.
    /// </summary>
    [RelayCommand]
    async Task Register()
    {
        // Register params need to be appended in the official register path /register url
        string registerParams = "";
        await Browser.OpenAsync(
            "https://" + registerParams + "portal.example/authentication",
            BrowserLaunchMode.SystemPreferred);
    }

    [RelayCommand]
    async Task NavigateToSelectOfflineCart()
    {
        await NavigateAsync("SelectOfflineCartPage");
    }

    /// <summary>
    /// Available only while connected as master; the busy flag is set for the time the navigation
    /// call takes.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsMaster))]
    async Task RestoreParameters()
    {
        IsBusyWithParameters = true;
        await NavigateAsync("RestoreParameterPage");
        IsBusyWithParameters = false;
    }

    /// <summary>
    /// Gated by HasInternet alone, not by login state. Any exception from the parameter sync is
    /// logged, and the busy flag is cleared on both paths because it is reset after the catch.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasInternet))]
    async Task SyncParameters()
    {
        if (!VelmezoSavedProperties.CartIds.ContainsKey(VelmezoSavedProperties.SelectedCartGuid))
        {
            await _userDialogs.AlertAsync(new AlertConfig
            {
                Title = ResourceStrings.NoOfflineCartSelected,
                Message = string.Format(ResourceStrings.NoOfflineCartSelectedMessage, "Sync Parameters")
            });
            return;
        }

        IsBusyWithParameters = true;
        try
        {
            await SyncParametersPressed();
        }
        catch (Exception ex)
        {
            _logger.Error("Error while syncing parameters to Cloud:" + ex);
        }
        IsBusyWithParameters = false;
    }

    private async Task SyncParametersPressed()
    {
        await SyncParametersToCloud();
    }

    /// <summary>
    /// Sends the local parameters to the cloud. On a non-null response it shows the success toast
    /// first and then writes the cloud's parameters to a JSON file, so a failure in that last step
    /// reaches the caller after the toast is already shown.
    /// </summary>
    private async Task SyncParametersToCloud()
    {
        _logger.Info("Transforming local parameters to Cloud compatible types");
        // The parameter transformer is initialised on its own, separately from the data
        // transformer that the sync commands initialise.
        _transformerService.InitializeTransformationParametersService();
        var transformParametersSyncContainer = _transformerService.TransformControllerDataToCloudParameterSyncContainer();
        _logger.Info("Syncing local parameters to cloud and retrieving from cloud not local");
        var syncParametersResponse = await _cloudRestService.CartParameterSync(transformParametersSyncContainer);

        if (syncParametersResponse is not null)
        {
            _logger.Info("Converting cloud response into parameter.Json");
            _userDialogs.Toast(new ToastConfig(ResourceStrings.CloudRestServiceSuccessfulSyncMessage)
            {
                BackgroundColor =  EColors.Green,
                MessageTextColor = EColors.PrimaryText,
                Duration = TimeSpan.FromSeconds(5),
            });
            _transformerService.TransformStoredParametersFromCloudToJsonFile(syncParametersResponse);
        }
    }

    #endregion Actions

    [RelayCommand]
    void TogglePassword()
    {
        // Going through the property setter, not the field, is what raises both HidePassword and
        // ShowPasswordIcon.
        HidePassword = !HidePassword;
    }

    /// <summary>
    /// Shows the open-eye icon while the password is hidden and the slashed eye while it is
    /// visible.
    /// </summary>
    public string ShowPasswordIcon =>
        _hidePassword ? FAIcons.FAEye : FAIcons.FAEyeSlash;

    /// <summary>
    /// Connects to the push service only on iOS and only with a non-empty bearer token; any other
    /// case just logs why nothing was done.
    /// </summary>
    private async Task ConnectToPusherServer(string bearerToken, string userProfileId)
    {
        _logger.Info($"[PusherService] CloudSyncPageViewModel What device are we using? {DeviceInfo.Platform}");
        Console.WriteLine($"[PusherService] CloudSyncPageViewModel What device are we using? {DeviceInfo.Platform}");

        if (DeviceInfo.Platform == DevicePlatform.iOS && !string.IsNullOrEmpty(bearerToken))
        {
            // Move scope to a thread, so that our UI can async away and not hold blocking Pusher connect method to complete first
            await Task.Run(async () =>
            {
                await _pusherService.ConnectAsync(bearerToken, userProfileId);
                _logger.Info($"[PusherService] Connection status: {_pusherService.IsConnected}");
                Console.Write($"[PusherService] Connection status: {_pusherService.IsConnected}");
            });
        }
        else
        {
            _logger.Info("[PusherService] Not connecting, either not IOS or no existing bearer from CloudBearerToken");
            Console.WriteLine("[PusherService] Not connecting, either not IOS or no existing bearer from CloudBearerToken");
        }
    }
    
    /// <summary>
    /// Runs an incremental sync straight after login, but only when a token is saved and the last
    /// internet check was positive; otherwise it returns quietly.
    /// </summary>
    private async Task AutoSyncAfterLogin()
    {
        if (!LoggedIn || !HasInternet)
        {
            return;
        }

        try
        {
            await SyncDeviceToCloud();
        }
        catch (Exception ex)
        {
            _logger.Error("Error while Syncing to Cloud:" + ex);
        }
    }
}
