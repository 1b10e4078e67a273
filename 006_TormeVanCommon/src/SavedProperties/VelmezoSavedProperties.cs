/*
 * Persists app settings in a MAUI IPreferences store: most properties read their key on every get
 * and write through on every set, so the object caches nothing. Enum settings are stored as ints
 * through SetEnum and GetEnum, and collection settings are stored as JSON strings via Newtonsoft,
 * so each get builds a fresh object. Several setters raise a matching Updated event after the
 * write. SelectedCartPurgedUefFiles and SelectedCartControllerFiles index their stored maps by
 * SelectedCartGuid, so that value decides which cart's entries they read and replace.
 */
using TormeVan.Common.Enums;
using RenviRio.Protocol;
using Newtonsoft.Json;
using System.ComponentModel;

namespace TormeVan.Common.SavedProperties
{
    /// <summary>
    /// The only instance state is the preferences reference, so two instances built on the same
    /// store see each other's writes at once.
    /// </summary>
    public class VelmezoSavedProperties : IVelmezoSavedProperties
    {
        /// <summary>
        /// Backing store for every persisted property below; values live there, not in this object.
        /// </summary>
        private Microsoft.Maui.Storage.IPreferences _preferences;

        /// <summary>
        /// Getter-only constant, not stored in preferences, so it stays the same for the object's
        /// lifetime.
        /// </summary>
        public uint BootloaderSoftwarePartNumber { get; } = 1006;

        public SoftwareVersion ExpectedControllerVersion { get; } = new SoftwareVersion { Major = 25, Minor = 2, Patch = 1, Build = 0 };


        /// <summary>
        /// Keeps the store reference only; no key is read or written here, so defaults apply lazily
        /// on each first get.
        /// </summary>
        public VelmezoSavedProperties(Microsoft.Maui.Storage.IPreferences preferences)
        {
            _preferences = preferences;
        }

        // Preferences Keys
        private const string RECONNECT_AS_MASTER_KEY = "RECONNECT_AS_MASTER_KEY";
        /// <summary>
        /// These strings are the identifiers under which values are saved, so changing any of them
        /// orphans data stored under the old text. Two map to text that differs from the constant
        /// name: TRUCK_SELECTION_CLEARS_PREV_TRUCK stores under a DEFAULT_-prefixed string and
        /// CONNECTION_TYPE_KEY under CONNECTION_TYPE.
        /// </summary>
        private const string SAVED_EMAIL_KEY = "SAVED_EMAIL_KEY";
        private const string SELECTED_CART_GUID_KEY = "SELECTED_CART_GUID_KEY";
        private const string UNIT_TYPE_KEY = "UNIT_TYPE_KEY";
        private const string WEIGHT_UNIT_KEY = "WEIGHT_UNIT_KEY";
        private const string AREA_UNIT_VALUE_KEY = "AREA_UNIT_VALUE_KEY";
        private const string DENSITY_UNIT_VALUE_KEY = "DENSITY_UNIT_VALUE_KEY";
        private const string WEIGHT_STEP_VALUE_KEY = "WEIGHT_STEP_VALUE_KEY";
        private const string VOLUME_UNIT_VALUE_KEY = "VOLUME_UNIT_VALUE_KEY";
        private const string TERMS_AND_CONDITIONS_KEY = "TERMS_AND_CONDITIONS_KEY";
        private const string UNLOAD_SORT_DIRECTION_KEY = "UNLOAD_SORT_DIRECTION_KEY";
        private const string CLOUD_BEARER_TOKEN = "CLOUD_BEARER_TOKEN";
        /// <summary>
        /// This key backs the CloudPrivateChannelName property, so that property and this key name
        /// refer to the same stored string.
        /// </summary>
        private const string CLOUD_USER_PROFILE_ID = "CLOUD_USER_PROFILE_ID";
        private const string CLOUD_USER_EMAIL = "CLOUD_USER_EMAIL";
        private const string CLOUD_LAST_SUCCESSFUL_SYNC = "CLOUD_LAST_SUCCESSFUL_SYNC";
        private const string SELECTED_CART_SERIAL = "SELECTED_CART_SERIAL";
        private const string SELECTED_CART_SSID = "SELECTED_CART_SSID";
        private const string CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY = "CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY";
        private const string ZERO_TARE_POINT_VALUE = "ZERO_TARE_POINT_VALUE";
        private const string VISIBLE_UNLOAD_CONTROL_KEY = "VISIBLE_UNLOAD_CONTROL_KEY";
        /// <summary>
        /// Holds one JSON object for all carts, which the CartIds getter turns back into a
        /// long-keyed dictionary.
        /// </summary>
        private const string CART_IDS = "CART_IDS";
        private const string UNLOAD_WEIGHT_ALARMS_KEY = "UNLOAD_WEIGHT_ALARMS_KEY";
        private const string PERSISTENT_FAULT_KEY = "PERSISTENT_FAULT_KEY";
        private const string FOLD_FAIL_ALARM_KEY = "FOLD_FAIL_ALARM_KEY";
        private const string TEMPERATURE_UNIT_KEY = "TEMPERATURE_UNIT_KEY";
        private const string UNLOADS_GROUPED_BY_TRUCKLOAD = "UNLOADS_GROUPED_BY_TRUCKLOAD";
        private const string TRUCK_SELECTION_CLEARS_PREV_TRUCK = "DEFAULT_TRUCK_SELECTION_CLEARS_PREV_TRUCK";
        private const string ICLOUD_STOP_LOGIN_NOTIFICATION = "ICLOUD_STOP_LOGIN_NOTIFICATION";
        private const string VISIBLE_STEERLOCK_CONTROL_KEY = "VISIBLE_STEERLOCK_CONTROL_KEY";
        private const string VISIBLE_BALANCE_CART_INDICATOR_KEY = "VISIBLE_BALANCE_CART_INDICATOR_KEY";
        private const string AUGER_UNFOLDED_ALARM_KEY = "AUGER_UNFOLDED_ALARM_KEY";
        /// <summary>
        /// Like CART_IDS, this key holds a whole dictionary as JSON text rather than one entry per
        /// key.
        /// </summary>
        private const string FAILED_UEFS = "FAILED_UEFS";
        private const string LAST_TRUCKLOAD = "LAST_TRUCKLOAD";
        private const string CONNECTION_TYPE_KEY = "CONNECTION_TYPE";
        private const string BIN_UNIT_TYPE_OVERRIDE = "BIN_UNIT_TYPE_OVERRIDE";
        private const string TRUCK_UNIT_TYPE_OVERRIDE = "TRUCK_UNIT_TYPE_OVERRIDE";
        /// <summary>
        /// PURGED_UEF_FILES and CONTROLLER_FILE_TIMESTAMPS each hold a single JSON map covering
        /// every cart, keyed by the cart's long id.
        /// </summary>
        private const string PURGED_UEF_FILES = "PURGED_UEF_FILES";
        private const string CONTROLLER_FILE_TIMESTAMPS = "CONTROLLER_FILE_TIMESTAMPS";
        private const string BIN_VOLUME_WARNING_AMOUNT_KEY = "BIN_VOLUME_WARNING_AMOUNT_KEY";
        private const string SPEED_UNIT_KEY = "SPEED_UNIT_KEY";
        private const string CLOUD_BASE_URL_OVERRIDE_KEY = "CLOUD_BASE_URL_OVERRIDE_KEY";

        // Default Values
        private const bool DEFAULT_RECONNECT_AS_MASTER = true;
        private const string DEFAULT_SAVED_EMAIL = "";
        /// <summary>
        /// When no cart was ever saved SelectedCartGuid reads 0, and the per-cart maps then look up
        /// and write entries under key 0.
        /// </summary>
        private const long DEFAULT_SELECTED_CART_GUID = 0;
        private const double DEFAULT_ZERO_TARE_POINT_VALUE = 0;
        /// <summary>
        /// BinWarningVolumeLimitBushels returns 2000 until a value is saved.
        /// </summary>
        private const double DEFAULT_BIN_VOLUME_WARNING_AMOUNT = 2000;
        /// <summary>
        /// Enum defaults are cast to int before storage, so saved data depends on each enum's
        /// numeric values; reordering members of an enum would change what previously stored ints
        /// mean.
        /// </summary>
        private const UnitType DEFAULT_UNIT_TYPE = UnitType.Weight;
        private const WeightUnit DEFAULT_WEIGHT_UNIT = WeightUnit.kg;
        private const AreaUnit DEFAULT_AREA_UNIT_VALUE = AreaUnit.ac;
        private const DensityUnit DEFAULT_DENSITY_UNIT_VALUE = DensityUnit.PoundsPerBushel;
        private const ProductValueResolution DEFAULT_WEIGHT_STEP_VALUE = ProductValueResolution.Ten;
        private const VolumeUnit DEFAULT_VOLUME_UNIT_VALUE = VolumeUnit.bu;
        /// <summary>
        /// Both overrides default to None, which the UnitType setter rejects but these override
        /// setters accept.
        /// </summary>
        private const UnitType DEFAULT_BIN_UNIT_TYPE_OVERRIDE = UnitType.None;
        private const UnitType DEFAULT_TRUCK_UNIT_TYPE_OVERRIDE = UnitType.None;
        private const bool DEFAULT_ACCEPTED_TERMS = false;
        private const ListSortDirection DEFAULT_UNLOAD_SORT = ListSortDirection.Descending;
        private const bool DEFAULT_VISIBLE_UNLOAD_CONTROL = false;
        private const bool DEFAULT_UNLOAD_WEIGHT_ALARMS = true;
        private const bool DEFAULT_PERSISTENT_FAULT_VALUE = false;
        private const bool DEFAULT_FOLD_FAIL_ALARM = true;
        private const bool DEFAULT_TRUCK_SELECTION_CLEARS_PREV_TRUCK = true;
        private const bool DEFAULT_ICLOUD_STOP_LOGIN_NOTIFICATION = false;
        private const TemperatureUnit DEFAULT_TEMPERATURE_UNIT = TemperatureUnit.C;
        private const bool DEFAULT_UNLOADS_GROUPED_BY_TRUCKLOAD = true;
        private const bool DEFAULT_VISIBLE_STEERLOCK_CONTROL = false;
        private const bool DEFAULT_VISIBLE_BALANCE_CART_INDICATOR = true;
        private const bool DEFAULT_AUGER_UNFOLDED_ALARM = true;
        private const bool DEFAULT_LAST_TRUCKLOAD = true;
        private const ConnectionType DEFAULT_CONNECTION_TYPE = ConnectionType.Wifi;
        private const string DEFAULT_CLOUD_BEARER_TOKEN = "";
        private const string DEFAULT_CLOUD_USER_PROFILE_ID = "";
        /// <summary>
        /// JSON-backed settings default to an empty string; Newtonsoft returns null when
        /// deserializing empty text, which sends each getter into its branch that writes an empty
        /// collection back.
        /// </summary>
        private static readonly string DEFAULT_LAST_CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD = string.Empty;
        private const string DEFAULT_SELECTED_CART_SERIAL = "";
        private const string DEFAULT_SELECTED_CART_SSID = "";
        private static readonly string DEFAULT_CART_ID = string.Empty;
        private static readonly string DEFAULT_FAILED_UEF = string.Empty;
        /// <summary>
        /// These three are instance readonly fields rather than static, but they hold the same
        /// empty string in every instance.
        /// </summary>
        private readonly string DEFAULT_PURGED_UEF_FILES = string.Empty;
        private readonly string DEFAULT_CONTROLLER_FILE_TIMESTAMPS = string.Empty;
        private const SpeedUnit DEFAULT_SPEED_UNIT = SpeedUnit.kph;
        private readonly string DEFAULT_CLOUD_BASE_URL_OVERRIDE = string.Empty;

        // --- Events ---
        public event EventHandler<EventArgs> VisibleUnloadControlUpdated;
        /// <summary>
        /// Each event is raised synchronously at the end of its setter, after the preference write,
        /// with EventArgs.Empty and on every set even if the value did not change; handlers must
        /// read the property to learn the new value.
        /// </summary>
        public event EventHandler<EventArgs> VisibleSteerLockControlUpdated;
        public event EventHandler<EventArgs> VisibleCartBalanceIndicatorUpdated;
        public event EventHandler<EventArgs> AugerUnfoldedAlarmUpdated;
        public event EventHandler<EventArgs> BinVolumeWarningLimitUpdated;
        public event EventHandler<EventArgs> GroupUnloadsByTruckloadUpdated;
        public event EventHandler<EventArgs> TruckSelectionClearsPrevTruckUpdated; 
        public event EventHandler<EventArgs> ICloudStopLoginNotificationUpdated;

        // --- Properties ---

        public bool AcceptedTermsAndConditions
        {
            // Reads false until a value is saved.
            get => _preferences.Get(TERMS_AND_CONDITIONS_KEY, DEFAULT_ACCEPTED_TERMS);
            set => _preferences.Set(TERMS_AND_CONDITIONS_KEY, value);
        }

        public bool ReconnectAsMaster
        {
            // Reads true when nothing was saved.
            get => _preferences.Get(RECONNECT_AS_MASTER_KEY, DEFAULT_RECONNECT_AS_MASTER);
            set => _preferences.Set(RECONNECT_AS_MASTER_KEY, value);
        }

        public string SavedEmail
        {
            get => _preferences.Get(SAVED_EMAIL_KEY, DEFAULT_SAVED_EMAIL);
            set => _preferences.Set(SAVED_EMAIL_KEY, value);
        }

        /// <summary>
        /// Key into PurgedUefFiles and ControllerFiles; changing it switches which cart's entries
        /// the Selected* properties return and replace.
        /// </summary>
        public long SelectedCartGuid
        {
            get => _preferences.Get(SELECTED_CART_GUID_KEY, DEFAULT_SELECTED_CART_GUID);
            set => _preferences.Set(SELECTED_CART_GUID_KEY, value);
        }

        /// <summary>
        /// Stored as a double and reads 0 until set.
        /// </summary>
        public double ZeroTarePointValue
        {
            get => _preferences.Get(ZERO_TARE_POINT_VALUE, DEFAULT_ZERO_TARE_POINT_VALUE);
            set => _preferences.Set(ZERO_TARE_POINT_VALUE, value);
        }

        public UnitType UnitType
        {
            // The getter casts whatever int is stored, defaulting to Weight; only the setter
            // checks for None.
            get => (UnitType)GetEnum(UNIT_TYPE_KEY, (int)DEFAULT_UNIT_TYPE);
            set
            {
                if (value != UnitType.None)
                {
                    SetEnum(UNIT_TYPE_KEY, (int)value);
                }
                else
                {
                    // Throwing here leaves the previously stored unit type unchanged, since
                    // SetEnum is not reached.
                    throw new InvalidOperationException("Unit Type may not be None");
                }
            }
        }

        public double BinWarningVolumeLimitBushels
        {
            // Returns 2000 until set.
            get => _preferences.Get(BIN_VOLUME_WARNING_AMOUNT_KEY, DEFAULT_BIN_VOLUME_WARNING_AMOUNT);
            set
            {
                // The write happens before the event, so a BinVolumeWarningLimitUpdated handler
                // that reads the property sees the new limit.
                _preferences.Set(BIN_VOLUME_WARNING_AMOUNT_KEY, value);
                BinVolumeWarningLimitUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public WeightUnit WeightUnit
        {
            // Stored as the enum's int value; reads kg until set.
            get => (WeightUnit)GetEnum(WEIGHT_UNIT_KEY, (int)DEFAULT_WEIGHT_UNIT);
            set => SetEnum(WEIGHT_UNIT_KEY, (int)value);
        }

        public AreaUnit AreaUnitValue
        {
            get => (AreaUnit)GetEnum(AREA_UNIT_VALUE_KEY, (int)DEFAULT_AREA_UNIT_VALUE);
            set => SetEnum(AREA_UNIT_VALUE_KEY, (int)value);
        }

        public DensityUnit DensityUnit
        {
            get => (DensityUnit)GetEnum(DENSITY_UNIT_VALUE_KEY, (int)DEFAULT_DENSITY_UNIT_VALUE);
            set => SetEnum(DENSITY_UNIT_VALUE_KEY, (int)value);
        }

        public ProductValueResolution WeightStepValue
        {
            // Stored as the int of a ProductValueResolution value; reads Ten until set.
            get => (ProductValueResolution)GetEnum(WEIGHT_STEP_VALUE_KEY, (int)DEFAULT_WEIGHT_STEP_VALUE);
            set => SetEnum(WEIGHT_STEP_VALUE_KEY, (int)value);
        }

        public VolumeUnit VolumeUnit
        {
            get => (VolumeUnit)GetEnum(VOLUME_UNIT_VALUE_KEY, (int)DEFAULT_VOLUME_UNIT_VALUE);
            set => SetEnum(VOLUME_UNIT_VALUE_KEY, (int)value);
        }

        public ListSortDirection UnloadSortDirection
        {
            // Uses ListSortDirection from System.ComponentModel, stored as its int; reads
            // Descending until set.
            get => (ListSortDirection)GetEnum(UNLOAD_SORT_DIRECTION_KEY, (int)DEFAULT_UNLOAD_SORT);
            set => SetEnum(UNLOAD_SORT_DIRECTION_KEY, (int)value);
        }

        public ConnectionType ConnectionType
        {
            // Reads Wifi when no connection type was saved.
            get => (ConnectionType)GetEnum(CONNECTION_TYPE_KEY, (int)DEFAULT_CONNECTION_TYPE);
            set => SetEnum(CONNECTION_TYPE_KEY, (int)value);
        }

        public string CloudBearerToken
        {
            get => _preferences.Get(CLOUD_BEARER_TOKEN, DEFAULT_CLOUD_BEARER_TOKEN);
            set => _preferences.Set(CLOUD_BEARER_TOKEN, value);
        }

        public string CloudPrivateChannelName
        {
            // Reads and writes the CLOUD_USER_PROFILE_ID key and returns an empty string until
            // set.
            get => _preferences.Get(CLOUD_USER_PROFILE_ID, DEFAULT_CLOUD_USER_PROFILE_ID);
            set => _preferences.Set(CLOUD_USER_PROFILE_ID, value);
        }

        public string CloudUserEmail
        {
            // Uses string.Empty inline as its default instead of a named constant.
            get => _preferences.Get(CLOUD_USER_EMAIL, string.Empty);
            set => _preferences.Set(CLOUD_USER_EMAIL, value);
        }

        public string SelectedControllerSerialNumber
        {
            // Stored under the SELECTED_CART_SERIAL key; reads an empty string until set.
            get => _preferences.Get(SELECTED_CART_SERIAL, DEFAULT_SELECTED_CART_SERIAL);
            set => _preferences.Set(SELECTED_CART_SERIAL, value);

        }

        public Dictionary<long, DiagnosticsInformation> LastControllerDiagnosticsLogsDownload
        {
            get
            {
                // Each get deserializes a new dictionary from the stored JSON, so edits to the
                // returned object are saved only when it is assigned back through the setter.
                var deserializedValues = JsonConvert.DeserializeObject<Dictionary<long, DiagnosticsInformation>>(_preferences.Get(CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY, DEFAULT_LAST_CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD));
                if (deserializedValues != null)
                {
                    return deserializedValues;
                }
                else
                {
                    // Reached when the stored text yields null, as with the empty default; it
                    // writes an empty dictionary so the key then holds {} and returns a separate
                    // empty instance.
                    LastControllerDiagnosticsLogsDownload = new Dictionary<long, DiagnosticsInformation>();
                    return new Dictionary<long, DiagnosticsInformation>();
                }

            }
            set
            {
                // The incoming dictionary is copied before serializing; the Dictionary copy
                // constructor throws ArgumentNullException for a null value.
                var serializedValue = new Dictionary<long, DiagnosticsInformation>(value);
                _preferences.Set(CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY, JsonConvert.SerializeObject(serializedValue));
            }
        }


        public bool VisibleUnloadControl
        {
            get => _preferences.Get(VISIBLE_UNLOAD_CONTROL_KEY, DEFAULT_VISIBLE_UNLOAD_CONTROL);
            set
            {
                // Saves first and then raises VisibleUnloadControlUpdated, so handlers read the
                // updated flag.
                _preferences.Set(VISIBLE_UNLOAD_CONTROL_KEY, value);
                VisibleUnloadControlUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool VisibleSteerLockControl
        {
            get => _preferences.Get(VISIBLE_STEERLOCK_CONTROL_KEY, DEFAULT_VISIBLE_STEERLOCK_CONTROL);
            set
            {
                // Same write-then-notify order as the other visibility flags.
                _preferences.Set(VISIBLE_STEERLOCK_CONTROL_KEY, value);
                VisibleSteerLockControlUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool VisibleBalanceCartIndicator
        {
            get => _preferences.Get(VISIBLE_BALANCE_CART_INDICATOR_KEY, DEFAULT_VISIBLE_BALANCE_CART_INDICATOR);
            set
            {
                // This setter raises VisibleCartBalanceIndicatorUpdated, whose name differs from
                // the property's.
                _preferences.Set(VISIBLE_BALANCE_CART_INDICATOR_KEY, value);
                VisibleCartBalanceIndicatorUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool AugerUnfoldedAlarm
        {
            get => _preferences.Get(AUGER_UNFOLDED_ALARM_KEY, DEFAULT_AUGER_UNFOLDED_ALARM);
            set
            {
                // Saves the flag and then raises AugerUnfoldedAlarmUpdated.
                _preferences.Set(AUGER_UNFOLDED_ALARM_KEY, value);
                AugerUnfoldedAlarmUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public Dictionary<long, CartInformation> CartIds
        {
            get
            {
                // Each call returns a new dictionary parsed from JSON, so changes to a cart entry
                // persist only when the whole dictionary is assigned back.
                var deserializedValues = JsonConvert.DeserializeObject<Dictionary<long, CartInformation>>(_preferences.Get(CART_IDS, DEFAULT_CART_ID));
                if (deserializedValues != null)
                {
                    return deserializedValues;
                }
                else
                {
                    // Stores an empty dictionary so later reads parse {} instead of re-entering
                    // this branch, then returns a second empty instance.
                    CartIds = new Dictionary<long, CartInformation>();
                    return new Dictionary<long, CartInformation>();
                }

            }
            set
            {
                // Serializes value directly, so assigning null stores the text null, which the
                // next get parses to null and resets to an empty dictionary.
                _preferences.Set(CART_IDS, JsonConvert.SerializeObject(value));
            }
        }

        public bool UnloadWeightAlarms
        {
            // No event is raised on set for this flag, unlike the visibility flags.
            get => _preferences.Get(UNLOAD_WEIGHT_ALARMS_KEY, DEFAULT_UNLOAD_WEIGHT_ALARMS);
            set => _preferences.Set(UNLOAD_WEIGHT_ALARMS_KEY, value);
        }

        public bool LoadCellPersistentFault
        {
            // Reads false until set; stored under PERSISTENT_FAULT_KEY.
            get => _preferences.Get(PERSISTENT_FAULT_KEY, DEFAULT_PERSISTENT_FAULT_VALUE);
            set => _preferences.Set(PERSISTENT_FAULT_KEY, value);
        }

        public bool FoldFailAlarm
        {
            // Reads true until set, with no change event.
            get => _preferences.Get(FOLD_FAIL_ALARM_KEY, DEFAULT_FOLD_FAIL_ALARM);
            set => _preferences.Set(FOLD_FAIL_ALARM_KEY, value);
        }

        public TemperatureUnit TemperatureUnit
        {
            // Stored as the enum's int; reads C until set.
            get => (TemperatureUnit)GetEnum(TEMPERATURE_UNIT_KEY, (int)DEFAULT_TEMPERATURE_UNIT);
            set => SetEnum(TEMPERATURE_UNIT_KEY, (int)value);
        }

        public bool GroupUnloadsByTruckload
        {
            get => _preferences.Get(UNLOADS_GROUPED_BY_TRUCKLOAD, DEFAULT_UNLOADS_GROUPED_BY_TRUCKLOAD);
            set
            {
                // Saves and then raises GroupUnloadsByTruckloadUpdated.
                _preferences.Set(UNLOADS_GROUPED_BY_TRUCKLOAD, value);
                GroupUnloadsByTruckloadUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public bool TruckSelectionClearsPrevTruck
        {
            get => _preferences.Get(TRUCK_SELECTION_CLEARS_PREV_TRUCK, DEFAULT_TRUCK_SELECTION_CLEARS_PREV_TRUCK);
            set
            {
                // Writes under the DEFAULT_-prefixed key string, then raises
                // TruckSelectionClearsPrevTruckUpdated.
                _preferences.Set(TRUCK_SELECTION_CLEARS_PREV_TRUCK, value);
                TruckSelectionClearsPrevTruckUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ICloudStopLoginNotification
        {
            get => _preferences.Get(ICLOUD_STOP_LOGIN_NOTIFICATION, DEFAULT_ICLOUD_STOP_LOGIN_NOTIFICATION);
            set
            {
                // Saves and then raises ICloudStopLoginNotificationUpdated.
                _preferences.Set(ICLOUD_STOP_LOGIN_NOTIFICATION, value);
                ICloudStopLoginNotificationUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public Dictionary<string, FailedUefInformation> FailedUefFiles
        {
            get
            {
                // Entries are keyed by string and carry a retry count; a caller that raises
                // Retries must assign the whole dictionary back, because this getter returns a
                // fresh copy each time.
                var deserializedValues = JsonConvert.DeserializeObject<Dictionary<string, FailedUefInformation>>(_preferences.Get(FAILED_UEFS, DEFAULT_FAILED_UEF));
                if (deserializedValues != null)
                {
                    return deserializedValues;
                }
                else
                {
                    FailedUefFiles = new Dictionary<string, FailedUefInformation>();
                    return new Dictionary<string, FailedUefInformation>();
                }

            }
            set
            {
                // As with CartIds, null is stored as the JSON text null and reads back as an empty
                // dictionary.
                _preferences.Set(FAILED_UEFS, JsonConvert.SerializeObject(value));
            }
        }

        public UnitType BinUnitTypeOverride
        {
            // Accepts and returns None, the default, with no check.
            get => (UnitType)GetEnum(BIN_UNIT_TYPE_OVERRIDE, (int)DEFAULT_BIN_UNIT_TYPE_OVERRIDE);
            set => SetEnum(BIN_UNIT_TYPE_OVERRIDE, (int)value);
        }

        public UnitType TruckUnitTypeOverride
        {
            // Same as the bin override: any UnitType value, None included, is stored.
            get => (UnitType)GetEnum(TRUCK_UNIT_TYPE_OVERRIDE, (int)DEFAULT_TRUCK_UNIT_TYPE_OVERRIDE);
            set => SetEnum(TRUCK_UNIT_TYPE_OVERRIDE, (int)value);

        }

        /// <summary>
        /// Private map of cart id to the set of purged file names, reached only through
        /// SelectedCartPurgedUefFiles.
        /// </summary>
        private Dictionary<long, HashSet<string>> PurgedUefFiles
        {
            get
            {
                var deserializedValues = JsonConvert.DeserializeObject<Dictionary<long, HashSet<string>>>(
                    _preferences.Get(PURGED_UEF_FILES, DEFAULT_PURGED_UEF_FILES));
                if (deserializedValues != null)
                {
                    return deserializedValues;
                }

                // Unlike the public JSON getters, this stores and returns the same instance.
                var output = new Dictionary<long, HashSet<string>>();
                // PurgedUefFiles setter sets the property value and stores it in the preferences.
                PurgedUefFiles = output;
                return output;
            }
            set => _preferences.Set(PURGED_UEF_FILES, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Returns uef files for which the corresponding csv files already exist in storage - so that they can be purged during sync.
        /// </summary>
        public HashSet<string> SelectedCartPurgedUefFiles
        {
            // When the selected cart has an entry, the JSON is deserialized twice, once for
            // ContainsKey and once for the lookup. With nothing saved and SelectedCartGuid 0, the
            // first read stores {} and the getter returns an empty set that is not saved.
            get =>
                !PurgedUefFiles.ContainsKey(SelectedCartGuid)
                    ? new HashSet<string>()
                    : PurgedUefFiles[SelectedCartGuid];
            set
            {
                // Load all carts, replace only the selected cart's set, then save the whole map,
                // so other carts' entries survive the write.
                var purgedUefFiles = PurgedUefFiles;
                purgedUefFiles[SelectedCartGuid] = value;

                PurgedUefFiles = purgedUefFiles;
            }
        }

        /// <summary>
        /// Private map of cart id to a string-keyed set of DateTime values, stored as one JSON
        /// object.
        /// </summary>
        private Dictionary<long, Dictionary<string, DateTime>> ControllerFiles
        {
            get
            {
                var deserializedValues = JsonConvert.DeserializeObject<Dictionary<long, Dictionary<string, DateTime>>>(
                    _preferences.Get(CONTROLLER_FILE_TIMESTAMPS, DEFAULT_CONTROLLER_FILE_TIMESTAMPS));
                if (deserializedValues != null)
                {
                    return deserializedValues;
                }

                // Writes the empty map back so the key holds {} afterward, and returns that same
                // instance.
                var output = new Dictionary<long, Dictionary<string, DateTime>>();
                // ControllerFiles setter sets the property value and stores it in the preferences.
                ControllerFiles = output;
                return output;
            }
            set => _preferences.Set(CONTROLLER_FILE_TIMESTAMPS, JsonConvert.SerializeObject(value));
        }

        public Dictionary<string, DateTime> SelectedCartControllerFiles
        {
            // A missing cart yields a new empty dictionary that is not saved; edits to any
            // returned dictionary persist only through the setter.
            get =>
                !ControllerFiles.ContainsKey(SelectedCartGuid)
                    ? new Dictionary<string, DateTime>()
                    : ControllerFiles[SelectedCartGuid];
            set
            {
                // Same read-modify-write as SelectedCartPurgedUefFiles: reload every cart's map,
                // replace the selected entry, save the whole map.
                var controllerFiles = ControllerFiles;
                controllerFiles[SelectedCartGuid] = value;
                ControllerFiles = controllerFiles;
            }
        }

        public SpeedUnit SpeedUnit
        {
            // Stored as the enum's int; reads kph until set.
            get => (SpeedUnit)GetEnum(SPEED_UNIT_KEY, (int)DEFAULT_SPEED_UNIT);
            set => SetEnum(SPEED_UNIT_KEY, (int)value);
        }

        public string CloudBaseUrlOverride
        {
            // Empty by default and returned exactly as stored.
            get => _preferences.Get(CLOUD_BASE_URL_OVERRIDE_KEY, DEFAULT_CLOUD_BASE_URL_OVERRIDE);
            set => _preferences.Set(CLOUD_BASE_URL_OVERRIDE_KEY, value);
        }

        // --- Helper Functions ---
        private void SetEnum(string key, int value) => _preferences.Set(key, value);
        /// <summary>
        /// Enums are stored as int through these helpers; the property getters cast any stored int
        /// back, even one the target enum does not define.
        /// </summary>
        private int GetEnum(string key, int default_value) => _preferences.Get(key, default_value);
    }
}
