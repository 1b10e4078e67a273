/*
 * Tracks whether this client holds master control of the connected controller by comparing the key
 * stored on the controller with a random key made per instance, and publishes the result as
 * CurrentMode with property-change notifications. EvalutateConnectionMode recomputes the state
 * whenever the connection status or the stored key changes. RequestMasterMode only persists a
 * reconnect flag and raises MasterModeRequested. When the result listener reports a successful
 * set, a background poll starts sending the master key each MASTER_TICKLE_PERIOD. Any other result
 * clears the flag and stops the poll.
 */
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Communication;
using TormeVan.Parameters;
using TormeVan.Parameters.MasterMode;
using RenviRio.Communication;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TormeVan.Core.ModeManager
{
    public class OperationModeManager : IOperationModeManager, INotifyPropertyChanged, IConnectionValidator
    {
        #region member variables

		private const int MASTER_CONNECT_TIMEOUT_MS = 1000;
		private const int MASTER_TICKLE_PERIOD = 400;		
		private ILog _logger;
        private IDeviceConnection _deviceConnection;
        private IVelmezoSavedProperties _velmezoSavedProperties;
        private IMasterModeKeyResultListener _masterModeKeyResultListener;      

        private uint _controllerStoredKey;
        private bool _isMasterConnected;
        private ModeType _currentMode;
        private bool _isConnectedAsMaster;
        private IBackgroundPoll _ticklePoller;

        #endregion

        #region events

        public event EventHandler<EventArgs> MasterModeRequested;
        public event EventHandler<EventArgs> MasterModeResponseReceived;

        #endregion

        #region public properties

        private IModeKeyParameter ModeKey { get; }
        private IModeRefreshParameter ModeRefresh { get; }
        public uint MasterKey { get; private set; }

        #endregion

        #region constructor / destructor

        public OperationModeManager(
            ILogProvider logprovider,
            IBackgroundPollFactory pollerFactory,
            IVelmezoSavedProperties velmezoSavedProperties,
			IDeviceConnection deviceConnection,
            IModeKeyParameter modeKey,
            IModeRefreshParameter modeRefresh,
			IMasterModeKeyResultListener masterModeKeyResultListener)
        {
            _logger = logprovider.GetLogger<OperationModeManager>();

            ModeKey = modeKey;
            ModeRefresh = modeRefresh;
            _deviceConnection = deviceConnection;
            _velmezoSavedProperties = velmezoSavedProperties;
            _masterModeKeyResultListener = masterModeKeyResultListener;

            // Next(1, int.MaxValue) yields 1 to int.MaxValue - 1, so the key is never 0, the value
            // EvalutateConnectionMode treats as "no master stored".
            MasterKey = (uint)new Random().Next(1, int.MaxValue);            

            _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;            
            ModeKey.StoredKeyUpdated += ModeKey_StoredKeyUpdated;

            // Seeds the cached key before the first evaluation so ControllerStoredKey matches the
            // controller from the start.
            ControllerStoredKey = ModeKey.ControllerStoredKey;

			_masterModeKeyResultListener.SetMasterModeRefreshResultReceived += _masterModeKeyResultListener_SetMasterModeRefreshResultReceived;

			// The poller is created idle. It starts only in the set-result handler after
			// SetSucceed.
			_ticklePoller = pollerFactory.GetNewBackgroundPoll(MASTER_TICKLE_PERIOD);
			_ticklePoller.PollMethod = TickleMasterKey;

			// Runs once here so CurrentMode reflects the connection as it stands at construction,
			// before any event arrives.
			EvalutateConnectionMode();
        }  

        #endregion

        #region private methods

        /// <summary>
        /// Caches the new key, then re-evaluates. EvalutateConnectionMode reads
        /// ModeKey.ControllerStoredKey directly, not this cache. Success is reported only when the
        /// new key makes this instance master. A non-matching key raises nothing here.
        /// </summary>
        private void ModeKey_StoredKeyUpdated(object sender, uint updatedKey)
        {
            ControllerStoredKey = updatedKey;            
            EvalutateConnectionMode();

            if (IsConnectedAsMaster)
            {
                MasterModeRequestSucceeded();
            }
        }

		/// <summary>
		/// Only SetSucceed starts tickling. Every other ParameterResult resets the connection and
		/// reports failure.
		/// </summary>
		private void _masterModeKeyResultListener_SetMasterModeRefreshResultReceived(object sender, ParameterResult setResult)
		{
            if(setResult == ParameterResult.SetSucceed)
            {                
                StartTickling();

                return;
			}

			ResetConnection();
			MasterModeRequestFailed();
		}

		/// <summary>
		/// Raises the same event as MasterModeRequestFailed with empty args, so subscribers must
		/// read IsConnectedAsMaster or CurrentMode to tell the outcome.
		/// </summary>
		private void MasterModeRequestSucceeded()
        {
            _logger.InfoFormat("MasterModeRequest Succeeded");

            MasterModeResponseReceived?.Invoke(this, EventArgs.Empty);
        }

        private void MasterModeRequestFailed()
        {
            _logger.InfoFormat("MasterModeRequest Failed");

            MasterModeResponseReceived?.Invoke(this, EventArgs.Empty);
        }

		private void _deviceConnection_ConnectionStatusChanged(object sender, bool e)
		{
			EvalutateConnectionMode();
		}

		private void StopTickling()
		{
			_ticklePoller.StopPolling();
		}
		private void StartTickling()
		{
			_ticklePoller.StartPolling();
		}
        
		/// <summary>
		/// Serves both as the poll method and as the one-shot send in SendMasterConnectRequest. It
		/// always returns true.
		/// </summary>
		private bool TickleMasterKey()
		{			
			ModeRefresh.Tickle(MasterKey);

			return true;
		}

        #endregion

        #region public methods

        /// <summary>
        /// Sends nothing to the device. It sets the persisted flag and leaves the actual request to
        /// MasterModeRequested subscribers.
        /// </summary>
        public void RequestMasterMode()
        {
            ReconnectAsMaster = true;
            MasterModeRequested?.Invoke(this, EventArgs.Empty);
        }

		/// <summary>
		/// Example: connected with stored key equal to MasterKey gives MasterMode. Connected with
		/// stored key 0 gives Connected and IsMasterConnected false. Connected with key 42 gives
		/// Connected and IsMasterConnected true, since another master holds the key. Disconnected
		/// gives Disconnected whatever the key, though IsMasterConnected may still be true.
		/// </summary>
		public void EvalutateConnectionMode()
        {
			uint controllerStoredKey = ModeKey.ControllerStoredKey;
            bool isConnected = _deviceConnection.ConnectionStatus;
			bool isCorrectKey = controllerStoredKey == MasterKey;

            IsConnectedAsMaster = isConnected && isCorrectKey;
			IsMasterConnected = controllerStoredKey != 0;			

			CurrentMode = IsConnectedAsMaster ? ModeType.MasterMode
                : isConnected ? ModeType.Connected : ModeType.Disconnected;
        }

        #endregion

        #region public properties
        
		public void SendMasterConnectRequest()
        {
			// Sends the key only when connected but not yet master. In MasterMode or Disconnected
			// this does nothing.
			if(CurrentMode == ModeType.Connected)
			{
				TickleMasterKey();
			}
        }

        /// <summary>
        /// Clears the persisted flag and stops the poll. CurrentMode is left as is until the next
        /// evaluation.
        /// </summary>
        public void ResetConnection()
        {
            ReconnectAsMaster = false;
            StopTickling();
        }

        /// <summary>
        /// Backed by IVelmezoSavedProperties rather than a field, so the value lives in saved
        /// properties, not in this instance.
        /// </summary>
        private bool ReconnectAsMaster
        {
            get => _velmezoSavedProperties.ReconnectAsMaster;
            set
            {
                _velmezoSavedProperties.ReconnectAsMaster = value;
            }
        }   

        public ModeType CurrentMode
        {
            get => _currentMode;
            // Setting an equal value neither logs nor raises PropertyChanged. The other properties
            // below follow the same rule.
            set
            {
                if (_currentMode != value)
                {
                    _logger.Info($"{nameof (CurrentMode)} : {value}");
                    _currentMode = value;
                    RaisePropertyChanged();
                }
            }
        }
        public uint ControllerStoredKey
        {
            get => _controllerStoredKey;
            set
            {
                if (_controllerStoredKey != value)
                {
                    _controllerStoredKey = value;
                    RaisePropertyChanged();
                }
            }
        }
        public bool IsMasterConnected
        {
            get => _isMasterConnected;
            set
            {
                if (_isMasterConnected != value)
                {
                    _isMasterConnected = value;
                    RaisePropertyChanged();
                }
            }
        }
        public bool IsConnectedAsMaster
        {
            get => _isConnectedAsMaster;
            set
            {
                if (_isConnectedAsMaster != value)
                {
                    _logger.Info($"{nameof (IsConnectedAsMaster)} : {value}");
                    _isConnectedAsMaster = value;
                    RaisePropertyChanged();
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
