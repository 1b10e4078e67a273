/*
 * Base view model for Shell pages that keeps four connection icons current and routes all
 * navigation through one method. The constructor copies six services from BasePageService,
 * evaluates once, then subscribes to connectivity, device-connection and three PropertyChanged
 * sources. Each relevant event re-runs EvaluateConnectionStatuses, which sets the observable
 * status properties. NavigateAsync packs source, target, optional data and a go-back flag into
 * Shell query parameters. ApplyQueryAttributes reads these back through UriHelper and dispatches
 * to the virtual attribute handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenviRio.Communication;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Core.ModeManager;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Core.DataModels.Faults;

namespace TormeVan.Maui.Utils.Mvvm
{
    public partial class BasePageViewModel : ObservableObject, IQueryAttributable
    {
        public readonly IDeviceConnection DeviceConnection;
        public IVelmezoSavedProperties VelmezoSavedProperties { get; }
        public IJoystickStatusesParameter JoystickStatusesParameter { get; }
        public IOperationModeManager OperationModeManager { get; }
        public IMachineStatusParameter MachineStatusParameter { get; }
        public IFaultCollectionProvider FaultCollectionProvider { get; }
        protected bool PageLoaded { get; set; }

        protected BasePageViewModel(BasePageService basePageService)
        {
            DeviceConnection = basePageService.DeviceConnection;
            MachineStatusParameter = basePageService.MachineStatusParameter;
            OperationModeManager = basePageService.OperationModeManager;
            JoystickStatusesParameter = basePageService.JoystickStatusesParameter;
            VelmezoSavedProperties = basePageService.VelmezoSavedProperties;
            FaultCollectionProvider = basePageService.FaultCollectionProvider;

            PageLoaded = false;

            // Evaluated before any subscription, so the icons show the current state from the
            // start rather than field defaults.
            EvaluateConnectionStatuses();

            //Connectivity monitoring

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            //Monitor Device Connection Status 

            DeviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;

            //Monitor Machine Status parameter

            MachineStatusParameter.PropertyChanged += _machineStatusParameter_PropertyChanged;

            //Monitor Operation mode manager

            OperationModeManager.PropertyChanged += _operationModeManager_PropertyChanged;

            //Monotor JoystickStatus parameter

            JoystickStatusesParameter.PropertyChanged += _joystickStatusesParameter_PropertyChanged;
        }

        /// <summary>
        /// "///" is an absolute Shell route, so this replaces the navigation stack rather than
        /// pushing onto it. The toolkit generates NavigateToOperatorModePageCommand for binding.
        /// </summary>
        [RelayCommand]
        private async Task NavigateToOperatorModePage()
        {
            await NavigateAsync("///OperatorModePage");
        }

        [RelayCommand]
        private async Task NavigateToJoystickPage()
        {
            await NavigateAsync("///JoystickPage");
        }

        private void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            EvaluateConnectionStatuses();
        }

        private void _deviceConnection_ConnectionStatusChanged(object? sender, bool e)
        {
            // Runs on the thread pool without awaiting, so the event returns at once. The status
            // setters then raise PropertyChanged from that pool thread.
            Task.Run(EvaluateConnectionStatuses);
        }

        private void _operationModeManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsConnectedAsMaster changes affect the icons; other mode-manager properties are
            // ignored.
            if (e.PropertyName == nameof(OperationModeManager.IsConnectedAsMaster))
            {
                Task.Run(EvaluateConnectionStatuses);
            }
        }

        private void _machineStatusParameter_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MachineStatusParameter.GPSOnlineStatus))
            {
                Task.Run(EvaluateConnectionStatuses);
            }
        }

        private void _joystickStatusesParameter_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(JoystickStatusesParameter.JoystickError) ||
                e.PropertyName == nameof(JoystickStatusesParameter.AppJoystickConnected))
            {
                Task.Run(EvaluateConnectionStatuses);
            }
        }

        /// <summary>
        /// Re-evaluates synchronously on the calling thread. The keep-screen-on flag is set through
        /// the main thread because it is a platform display setting.
        /// </summary>
        public virtual async Task OnAppearingAsync()
        {
            EvaluateConnectionStatuses();
            await Task.CompletedTask;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DeviceDisplay.Current.KeepScreenOn = true;
            });
        }

        public virtual async Task OnDisappearingAsync()
        {
            PageLoaded = false;
            await Task.CompletedTask;
        }

        /// <summary>
        /// PageLoaded turns true before this evaluation and is reset by OnDisappearingAsync, so
        /// derived classes can test whether the page is loaded.
        /// </summary>
        public virtual async Task OnLoadedAsync()
        {
            PageLoaded = true;
            await Task.Run(EvaluateConnectionStatuses);
            await Task.CompletedTask;
        }

        /// <summary>
        /// The default handlers ignore the attributes and only refresh statuses in the background.
        /// Overrides receive the object that UriHelper.GetData extracted, for back and forward
        /// navigation respectively.
        /// </summary>
        protected virtual Task OnAttributesReceivedReversed(object attributes)
        {
            Task.Run(EvaluateConnectionStatuses);
            return Task.CompletedTask;
        }

        protected virtual Task OnAttributesReceived(object attributes)
        {
            Task.Run(EvaluateConnectionStatuses);
            return Task.CompletedTask;
        }

        /// <summary>
        /// For example, connected but not master, with a joystick error and GPS online, gives Ok,
        /// Bad, Minor, Ok. A null DeviceConnection or a false status takes the else branch:
        /// controller Minor, the rest Bad.
        /// </summary>
        public void EvaluateConnectionStatuses()
        {
            if (DeviceConnection?.ConnectionStatus == true)
            {
                ControllerStatus = IconStatus.Ok;
                MasterStatus = OperationModeManager.IsConnectedAsMaster ? IconStatus.Ok : IconStatus.Bad;
                JoystickStatus = JoystickStatusesParameter.JoystickError == false ? IconStatus.Ok : IconStatus.Minor;
                GpsStatus = MachineStatusParameter.GPSOnlineStatus ? IconStatus.Ok : IconStatus.Minor;
            }
            else
            {
                ControllerStatus = IconStatus.Minor;
                MasterStatus = IconStatus.Bad;
                JoystickStatus = IconStatus.Bad;
                GpsStatus = IconStatus.Bad;
            }
        }

        /// <summary>
        /// Controller starts at Minor and the other three at the enum default; the constructor's
        /// evaluation overwrites all four.
        /// </summary>
        [ObservableProperty]
        private IconStatus _controllerStatus = IconStatus.Minor;

        [ObservableProperty]
        private IconStatus _masterStatus;

        [ObservableProperty]
        private IconStatus _gpsStatus;

        [ObservableProperty]
        private IconStatus _joystickStatus;

        //IQueryAttributable
        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // NavigateAsync marks ".." and "../.." targets with __GOBACK__ and stores data under
            // __DATA__. Here, back navigation awaits the reversed handler on the thread pool,
            // while forward navigation awaits its handler on the calling thread.
            if (Utils.UriHelper.IsGoingBack(query))
            {
                var attributes = UriHelper.GetData<object>(query);
                await Task.Run(async () => {
                    await OnAttributesReceivedReversed(attributes);
                });
            }
            else
            {
                var attributes = UriHelper.GetData<object>(query);
                await OnAttributesReceived(attributes);
            }

            query?.Clear();
        }

        /// <summary>
        /// Navigate to Dashboard page - reset stack
        /// </summary>
        /// <returns></returns>
        protected async Task NavigateHome()
        {
            await NavigateAsync("///DashboardPage");
        }

        /// <summary>
        /// ".." pops one page and "../.." pops two. Any data travels in the query to the page that
        /// is revealed.
        /// </summary>
        protected Task NavigateBackAsync(object data = null, bool navigateBackTwice = false)
        {
            var target = navigateBackTwice ? "../.." : "..";
            return NavigateAsync(target, data);
        }

        /// <summary>Asks a yes/no question; true for yes.</summary>
        protected Task<bool> DisplayQuestionAlertYesNoAsync(string title, string message)
            => Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(message, title, "Yes", "No");

        /// <summary>Shows a loading dialog with the title until it is hidden.</summary>
        protected Acr.UserDialogs.IProgressDialog CreateProgressDialog(string title)
            => Acr.UserDialogs.UserDialogs.Instance.Loading(title);

        /// <summary>
        /// While this is true, NavigateAsync returns at once without navigating. Nothing in this
        /// class sets it.
        /// </summary>
        [ObservableProperty]
        private bool _navigationGuard;

        /// <summary>
        /// The source is the current Shell location. Only the exact strings ".." and "../.." get
        /// the go-back flag, so other relative routes count as forward navigation. GoToAsync is
        /// marshalled to the main thread because Shell navigation changes the UI.
        /// </summary>
        protected Task NavigateAsync(string target, object args = null)
        {
            if (NavigationGuard) return Task.CompletedTask;

            var navArgs = new Dictionary<string, object>
            {
                {"source", Shell.Current.CurrentState.Location.OriginalString },
                {"target", target }
            };

            if (args != null)
                navArgs.Add("__DATA__", args);

            if (target == ".." || target == "../..")
                navArgs.Add("__GOBACK__", true);

            return MainThread.InvokeOnMainThreadAsync(async () => {
                await Shell.Current.GoToAsync(target, navArgs);
            });
        }
    }
}
