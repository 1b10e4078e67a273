/*
 * Persists app settings through the injected IPreferences store. Flags, times and strings are
 * stored directly, while presets and diagnostics details are stored as JSON strings. Every getter
 * reads the store afresh, so object values come back as new instances, and edits to them persist
 * only when assigned back. The expected controller version is derived once from the assembly
 * version, and of the setters only AcceptedTermsAndConditions raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using RenviRio.Protocol;
using System.Reflection;
using System;
using Velmezo.SD7.App.Maui.Utils.DataModels;

namespace Velmezo.SD7.App.Maui
{
    public class VelmezoSavedProperties : IVelmezoSavedProperties, INotifyPropertyChanged
    {
        private IPreferences _preferences;
        private const string CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY = "CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY";
        private static readonly string DEFAULT_LAST_CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD = string.Empty;
        private const string TERMS_AND_CONDITIONS_KEY = "TERMS_AND_CONDITIONS_KEY";
        private const bool DEFAULT_ACCEPTED_TERMS = false;
        private const string PRESET_FILE_TIME_KEY = "PRESET_FILE_TIME_KEY";
        /// <summary>
        /// Used until a preset file time is first saved.
        /// </summary>
        private static long DEFAULT_PRESET_FILE_TIME_VALUE = long.MinValue;
        private const string PRESET_1_KEY = "PRESET_1_KEY";
        /// <summary>
        /// Defaults are serialized once in static initializers and returned when a key has never
        /// been set.
        /// </summary>
        private static string DEFAULT_PRESET_1_VALUE = JsonConvert.SerializeObject(new Preset{Name = "Preset 1", DownPressure = 0, Tine = 45, Pitch = 0, Button = 1});
        private const string PRESET_2_KEY = "PRESET_2_KEY";
        private static string DEFAULT_PRESET_2_VALUE = JsonConvert.SerializeObject(new Preset{Name = "Preset 2", DownPressure = 0, Tine = 45, Pitch = 0, Button = 1});
        private const string PRESET_3_KEY = "PRESET_3_KEY";
        private static string DEFAULT_PRESET_3_VALUE = JsonConvert.SerializeObject(new Preset{Name = "Preset 3", DownPressure = 0, Tine = 45, Pitch = 0, Button = 1});
        private const string PRESET_4_KEY = "PRESET_4_KEY";
        private static string DEFAULT_PRESET_4_VALUE = JsonConvert.SerializeObject(new Preset{Name = "Preset 4", DownPressure = 0, Tine = 45, Pitch = 0, Button = 1});
        private const string HARROW_SERIAL_NUMBER_KEY = "HARROW_SERIAL_NUMBER_KEY";
        private static string DEFAULT_HARROW_SERIAL_NUMBER = "SD7";

        public SoftwareVersion ExpectedControllerVersion { get; }

        /// <summary>
        /// Never returns null: a missing or empty stored value yields a fresh empty record.
        /// </summary>
        public DiagnosticsInformation LastControllerDiagnosticsLogsDownload
        {
            get
            {
                // An empty stored string deserializes to null, which is the path taken before
                // anything has been saved.
                var result = JsonConvert.DeserializeObject<DiagnosticsInformation>(_preferences.Get<string>(CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY,
                    DEFAULT_LAST_CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD));
                if (result != null)
                {
                    return result;
                }

                // Seeds the store with an empty record, then returns a separate empty instance.
                LastControllerDiagnosticsLogsDownload = new DiagnosticsInformation();
                return new DiagnosticsInformation();
            }
            set
            {
                // Copies just these three values into a fresh object before serializing.
                var preferencesValue = new DiagnosticsInformation
                {
                    FalconSerialNumber = value.FalconSerialNumber,
                    LastDebugDownloadStartDate = value.LastDebugDownloadStartDate,
                    LastEmailSendDate = value.LastEmailSendDate
                };
                _preferences.Set(CONTROLLER_DIAGNOSTICS_LOGS_DOWNLOAD_KEY, JsonConvert.SerializeObject(preferencesValue));
            }
        }

        public IReadOnlyList<uint> BootloaderSoftwarePartNumbers { get; } = new[] { 1006U, 43101U };
        public uint ExpectedControllerPartNumber { get; } = 80000002;

        public VelmezoSavedProperties(IPreferences preferences)
        {
            _preferences = preferences;
            // Reads the version of the assembly that defines this class, not the entry assembly.
            var assembly = typeof(VelmezoSavedProperties).Assembly;
            var assemblyName = assembly.GetName();
            var version = assemblyName.Version;
            // Maps assembly version Major.Minor.Build to controller (Major-2000).Minor.Patch with
            // Build 0; for example, assembly 2012.4.7 gives 12.4.7.0.
            ExpectedControllerVersion = new SoftwareVersion
            {
                Major = (ushort)(version.Major - 2000),
                Minor = (ushort)version.Minor,
                Patch = (ushort)version.Build,
                Build = 0
            };
        }

        public bool AcceptedTermsAndConditions
        {
            get => _preferences.Get(TERMS_AND_CONDITIONS_KEY, DEFAULT_ACCEPTED_TERMS);
            set
            {
                // Written before the event fires, so handlers that read the property see the new
                // value.
                _preferences.Set(TERMS_AND_CONDITIONS_KEY, value);
                OnPropertyChanged();
            }
        }
        
        public long PresetFileTime 
        {
            get => _preferences.Get(PRESET_FILE_TIME_KEY, DEFAULT_PRESET_FILE_TIME_VALUE);
            // Stored as a long; PresetFile writes it after each successful pull or push.
            set => _preferences.Set(PRESET_FILE_TIME_KEY, value);
        }

        public Preset Preset1Value
        {
            // Each read deserializes a new Preset, so changes to its fields are lost unless it is
            // assigned back.
            get => JsonConvert.DeserializeObject<Preset>(_preferences.Get(PRESET_1_KEY, DEFAULT_PRESET_1_VALUE));
            set => _preferences.Set(PRESET_1_KEY, JsonConvert.SerializeObject(value));
        }
        
        public Preset Preset2Value
        {
            get => JsonConvert.DeserializeObject<Preset>(_preferences.Get(PRESET_2_KEY, DEFAULT_PRESET_2_VALUE));
            set => _preferences.Set(PRESET_2_KEY, JsonConvert.SerializeObject(value));
        }
        
        public Preset Preset3Value
        {
            get => JsonConvert.DeserializeObject<Preset>(_preferences.Get(PRESET_3_KEY, DEFAULT_PRESET_3_VALUE));
            set => _preferences.Set(PRESET_3_KEY, JsonConvert.SerializeObject(value));
        }
        
        public Preset Preset4Value
        {
            get => JsonConvert.DeserializeObject<Preset>(_preferences.Get(PRESET_4_KEY, DEFAULT_PRESET_4_VALUE));
            set => _preferences.Set(PRESET_4_KEY, JsonConvert.SerializeObject(value));
        }

        public string HarrowSerialNumber
        {
            get => _preferences.Get(HARROW_SERIAL_NUMBER_KEY, DEFAULT_HARROW_SERIAL_NUMBER);
            set => _preferences.Set(HARROW_SERIAL_NUMBER_KEY, value);
        }

        /// <summary>
        /// Stores an enum value as an int under a caller-chosen key.
        /// </summary>
        private void SetEnum(string key, int value)
        {
            _preferences.Set(key, value);
        }

        private int GetEnum(string key, int default_value)
        {
            return _preferences.Get(key, default_value);
        }

        #region Boilerplate

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns and notifies only when the value differs by the default equality comparer, and
        /// returns whether it changed.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
