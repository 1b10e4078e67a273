/*
 * Drives a diagnostics page that does two jobs: it pulls debug logs from a connected controller,
 * and it emails diagnostics when no controller is connected. Each time the page appears, it loads
 * or creates a saved DiagnosticsInformation record and then hooks into connection, connectivity,
 * file-pull and record-change events. Those events refresh the two commands, which have opposite
 * CanExecute conditions. Work that takes time shows a busy indicator whose text is fed by status
 * events. Background work uses a cancellation token source that is replaced on each appearance and
 * cancelled on disappearance.
 */
using Acr.UserDialogs;
using Common.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui.Utils.Email;
using Velmezo.SD7.App.Maui.Utils.Services;
using Velmezo.SD7.Parameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using RenviRio.Communication;
using RenviRio.FileOperations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;

public partial class SendDiagnosticsPageViewModel : NavigationAwareBaseViewModel
{
  private readonly ISendingEngine _sendingEngine;
  private readonly IUserDialogs _dialogs;
  private readonly IDeviceConnection _deviceConnection;
  private readonly IVelmezoSavedProperties _velmezoSavedProperties;
  private readonly IDiagnosticsEmailer _diagnosticsEmailer;
  private readonly IConnectivity _connectivity;
  private readonly IHasInternetService _hasInternetService;
  private readonly IControllerFileIO _controllerFileIo;
  private readonly ILocalFileIO _localFileIo;
  /// <summary>
  /// Replaced in OnAppearingAsync because a cancelled source cannot be reset, so each visit to the
  /// page needs a fresh token.
  /// </summary>
  private CancellationTokenSource _busyWithBackgroundTaskTokenSource;
  private readonly Common.Logging.ILog _logger;

  [ObservableProperty] private IMainParameter _mainParameter;
  private readonly IRestrictedParameter _restrictedParameter;

  [ObservableProperty] private bool _isBusy;
  [ObservableProperty] private string _loadingIndicatorText;

  public SendDiagnosticsPageViewModel(IAppNavigator appNavigator, IUserDialogs dialogs,
                                      ILogProvider logProvider, IDeviceConnection deviceConnection,
                                      ISendingEngine sendingEngine,
                                      IVelmezoSavedProperties velmezoSavedProperties,
                                      IDiagnosticsEmailer diagnosticsEmailer,
                                      IHasInternetService hasInternetService,
                                      IConnectivity connectivity,
                                      IControllerFileIO controllerFileIo,
                                      ILocalFileIO localFileIo,
                                      IMainParameter mainParameter,
                                      IRestrictedParameter restrictedParameter ) : base( appNavigator )
  {
    _sendingEngine = sendingEngine;
    _dialogs = dialogs;
    _deviceConnection = deviceConnection;
    _velmezoSavedProperties = velmezoSavedProperties;
    _diagnosticsEmailer = diagnosticsEmailer;
    _hasInternetService = hasInternetService;
    _connectivity = connectivity;
    _controllerFileIo = controllerFileIo;
    _localFileIo = localFileIo;
    _logger = logProvider.GetLogger<SendDiagnosticsPageViewModel>();
    _busyWithBackgroundTaskTokenSource = new CancellationTokenSource();
    _busyWithBackgroundTaskTokenSource.Token.ThrowIfCancellationRequested();

    _mainParameter = mainParameter;
    _restrictedParameter = restrictedParameter;
  }

  /// <summary>
  /// Set by SetupLastControllerDiagnosticDownload, so Email and the download handlers depend on
  /// that method having run first.
  /// </summary>
  public DiagnosticsInformation LastControllerDiagnosticsDownload { get; set; }

  partial void OnIsBusyChanged( bool value )
  {
    // Clears the status text when busy ends, so old text does not show the next time busy is set.
    if( !value )
      LoadingIndicatorText = string.Empty;
  }

  [RelayCommand( CanExecute = nameof( NotConnectedToController ) )]
  private async Task Email()
  {
    if( ! await _hasInternetService.CheckForInternetConnection() )
      return;

    PromptResult description;
    // Prompts again while the user confirms with empty text. For example, OK with "" prompts
    // again, Cancel leaves the loop with Ok false, and OK with "fan stops" leaves with that text.
    do
    {
      description = await _dialogs.PromptAsync( new PromptConfig
                                                {
                                                  Title = ResourceStrings.SendDiagnosticsDescribeIssueLabel,
                                                  Message = ResourceStrings.SendDiagnosticsDescribeIssuePrompt
                                                } );
    } while( description.Ok && string.IsNullOrEmpty( description.Value ) );

    if( !description.Ok )
      return;

    IsBusy = true;

    // The emailer events are attached only while a send runs, so status text and failure alerts
    // reach this page only during that time.
    _diagnosticsEmailer.StatusUpdated += DiagnosticsEmailerOnStatusUpdated;
    _diagnosticsEmailer.EmailSendFailed += DiagnosticsEmailerOnEmailSendFailed;
    // Runs the send off the UI thread. If the page has already disappeared, the cancelled token
    // stops the delegate from starting.
    await Task.Run( () =>
                    {
                      var sentEmail = _diagnosticsEmailer.SendDiagnostics( description.Value );
                      // The send date is stamped and the record is written back to saved
                      // properties only when the emailer reports success.
                      if( sentEmail )
                      {
                        LastControllerDiagnosticsDownload.LastEmailSendDate = DateTime.Now;
                        _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload =
                          LastControllerDiagnosticsDownload;
                      }

                      Thread.Sleep( TimeSpan.FromSeconds( 1.0 ) );
                    }, _busyWithBackgroundTaskTokenSource.Token );
    IsBusy = false;
    _diagnosticsEmailer.StatusUpdated -= DiagnosticsEmailerOnStatusUpdated;
    _diagnosticsEmailer.EmailSendFailed -= DiagnosticsEmailerOnEmailSendFailed;
  }

  private bool ConnectedToController => _deviceConnection.IsOpened;

  private bool NotConnectedToController => !_deviceConnection.IsOpened;

  private void DiagnosticsEmailerOnEmailSendFailed( object sender, string e )
  {
    _dialogs.Alert( e, "Sending Email Failed" );
  }

  private void DiagnosticsEmailerOnStatusUpdated( object sender, string e )
  {
    LoadingIndicatorText = e;
  }

  /// <summary>
  /// Keeps the saved record in step with the in-memory one after any property change. Changes to
  /// names ending in "DownloadMessage" are skipped, so only the other properties cause a save.
  /// </summary>
  private void OnLastControllerDiagnosticsDownloadOnPropertyChanged( object sender, PropertyChangedEventArgs e )
  {
    if( e.PropertyName != null && e.PropertyName.EndsWith( "DownloadMessage" ) )
      return;

    var lastDownload = _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload;
    // Stamps the connected device's serial number, or null if there is no device information,
    // before saving.
    LastControllerDiagnosticsDownload.FalconSerialNumber = _deviceConnection.DeviceInformation?.SerialNumber;
    lastDownload = LastControllerDiagnosticsDownload;
    _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload = lastDownload;
  }

  /// <summary>
  /// Attaches handlers to whatever LastControllerDiagnosticsDownload instance is current, so it
  /// must run after that instance has been loaded.
  /// </summary>
  private void SubscribeToEvents()
  {
    _deviceConnection.ConnectionStatusChanged += DeviceConnectionOnConnectionStatusChanged;
    LastControllerDiagnosticsDownload.PropertyChanged += OnLastControllerDiagnosticsDownloadOnPropertyChanged;
    _controllerFileIo.ControllerFilePulling += ControllerFileIoOnControllerFilePulling;
    _connectivity.ConnectivityChanged += ConnectivityOnConnectivityChanged;
  }

  private void ControllerFileIoOnControllerFilePulling( object sender, ControllerFilePullingEventArgs e )
  {
    LoadingIndicatorText = e.ToString();
  }

  private void UnsubscribeFromEvents()
  {
    _deviceConnection.ConnectionStatusChanged -= DeviceConnectionOnConnectionStatusChanged;
    _diagnosticsEmailer.StatusUpdated -= DiagnosticsEmailerOnStatusUpdated;
    _diagnosticsEmailer.EmailSendFailed -= DiagnosticsEmailerOnEmailSendFailed;
    _controllerFileIo.ControllerFilePulling -= ControllerFileIoOnControllerFilePulling;
    _connectivity.ConnectivityChanged -= ConnectivityOnConnectivityChanged;
  }

  private void DeviceConnectionOnConnectionStatusChanged( object sender, bool connected )
  {
    // Connection events may arrive off the UI thread, so the busy display and refresh are moved
    // onto the main thread.
    MainThread.BeginInvokeOnMainThread( async () =>
                                        {
                                          IsBusy = true;
                                          LoadingIndicatorText = "Device Connection Changed";
                                          await Task.Run( () => { Thread.Sleep( 1000 ); } );
                                          // The record is reloaded only on connect. On disconnect,
                                          // only the command states are re-evaluated.
                                          if( connected )
                                            await SetupLastControllerDiagnosticDownload();
                                          RefreshView();
                                          IsBusy = false;
                                        } );
  }

  /// <summary>
  /// Email and download have opposite CanExecute conditions, so both commands are re-queried
  /// together along with the record's message properties.
  /// </summary>
  private void RefreshView()
  {
    MainThread.BeginInvokeOnMainThread( () =>
                                        {
                                          DownloadControllerDebugLogFilesCommand.NotifyCanExecuteChanged();
                                          EmailCommand.NotifyCanExecuteChanged();
                                          LastControllerDiagnosticsDownload.RaisePropertyChangedAllMessages();
                                        } );
  }

  [RelayCommand( CanExecute = nameof( ConnectedToController ) )]
  private async Task DownloadControllerDebugLogFiles()
  {
    await RunDownloadTask( DownloadDebugLogs );
  }

  private async Task DownloadDebugLogs()
  {
    // Sets RequestUpdate for three seconds and then clears it. After that, the restricted
    // parameters are written into the log.
    await Task.Run( () =>
                    {
                      _restrictedParameter.RequestUpdate = true;
                      LoadingIndicatorText = "Writing Parameters to Log File";
                      Thread.Sleep( TimeSpan.FromSeconds( 3.0 ) );
                      _restrictedParameter.RequestUpdate = false;

                      var restrictedParametersString =
                        JsonConvert.SerializeObject( _restrictedParameter.Parameters, Formatting.Indented );
                      _logger.Info( "Restricted Parameters: " );
                      // Splits the indented JSON on newlines so each line becomes its own log
                      // entry.
                      restrictedParametersString
                        .Split( "\n" )
                        .ToList()
                        .ForEach( s => _logger.Info( s ) );
                    }, _busyWithBackgroundTaskTokenSource.Token );

    LastControllerDiagnosticsDownload.LastDebugDownloadStartDate = DateTime.Now;

    LoadingIndicatorText = "Looking for debug logs on the Controller";
    // Item2 of the listing result holds the file entries.
    var listing = await _controllerFileIo.GetControllerDirectoryListing();
    var infoList = listing.Item2;
    var filesToPull = new List<string>();
    // Matches on the name's ending only. For example, "debug.log" and "config.toml" are pulled,
    // and "image.bin" is skipped.
    foreach( var fileInformation in infoList.Where( f => f.Name.EndsWith( "log" ) || f.Name.EndsWith( "toml" ) ) )
    {
      filesToPull.Add( fileInformation.Name );
      _logger.Info( fileInformation.Name );
    }

    LoadingIndicatorText = "Downloading Debug Logs";
    // Files are saved into the local Controller storage directory. The pull passes 3 and 500 as
    // its retry arguments and uses the page token, so leaving the page can stop it.
    await _controllerFileIo.PullFilesFromControllerWithRetries( filesToPull,
                                                                _localFileIo.GetStorageDirectory(
                                                                  DirectoryType.Controller ), 3, 500,
                                                                _busyWithBackgroundTaskTokenSource.Token );
  }

  /// <summary>
  /// Wraps a download so busy is always cleared and the commands are refreshed. Any exception is
  /// only logged, and the user sees no error.
  /// </summary>
  private async Task RunDownloadTask( Func<Task> downloadTask )
  {
    IsBusy = true;

    try
    {
      await downloadTask();
    }
    catch( Exception ex )
    {
      _logger.Error( "Debug log download did not complete", ex );
    }
    finally
    {
      IsBusy = false;
      RefreshView();
    }
  }

  public async Task SetupLastControllerDiagnosticDownload()
  {
    IsBusy = true;

    // Copies the serial number from the main parameters into saved properties on every setup.
    _velmezoSavedProperties.HarrowSerialNumber = MainParameter.SerialNumberValue;

    LoadingIndicatorText = "enumerating files...";
    LastControllerDiagnosticsDownload = _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload;
    // When no record has been saved yet, a new one is created with MinValue dates for "never" and
    // saved right away, so later handlers always find a record.
    if( LastControllerDiagnosticsDownload == null )
    {
      _logger.Info( "Null _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload" );
      LastControllerDiagnosticsDownload = new DiagnosticsInformation
                                          {
                                            FalconSerialNumber = _deviceConnection.DeviceInformation?.SerialNumber,
                                            LastDebugDownloadStartDate = DateTime.MinValue,
                                            LastEmailSendDate = DateTime.MinValue
                                          };
      _velmezoSavedProperties.LastControllerDiagnosticsLogsDownload = LastControllerDiagnosticsDownload;
    }

    // LastControllerDiagnosticsDownload is a plain property, so bindings are told by hand that it
    // was replaced.
    OnPropertyChanged( "LastControllerDiagnosticsDownload" );

    _logger.Info( "Files Currently in LastControllerDiagnosticsDownload.ControllerFileInfoList: " );

    LoadingIndicatorText = string.Empty;
    IsBusy = false;
  }

  public override async Task OnAppearingAsync()
  {
    await base.OnAppearingAsync();
    _busyWithBackgroundTaskTokenSource = new CancellationTokenSource();
    _busyWithBackgroundTaskTokenSource.Token.ThrowIfCancellationRequested();

    // Setup, re-subscribing and refresh run off the UI thread, in that order, because
    // SubscribeToEvents needs the record that setup assigns.
    await Task.Run( async () =>
                    {
                      await SetupLastControllerDiagnosticDownload();
                      // Unsubscribing first keeps handlers from being attached twice if the page
                      // appears again without disappearing in between.
                      UnsubscribeFromEvents();
                      SubscribeToEvents();
                      RefreshView();
                    } );
  }

  public override Task OnDisappearingAsync()
  {
    // Cancels any background delegate not yet started and any pull in progress that is using this
    // page's token.
    _busyWithBackgroundTaskTokenSource.Cancel( true );
    UnsubscribeFromEvents();
    return base.OnDisappearingAsync();
  }

  /// <summary>
  /// A change in network availability re-queries both commands' CanExecute through RefreshView.
  /// </summary>
  private void ConnectivityOnConnectivityChanged( object sender, ConnectivityChangedEventArgs e )
  {
    RefreshView();
  }
}
