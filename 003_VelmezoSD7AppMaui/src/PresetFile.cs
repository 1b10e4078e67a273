/*
 * Keeps an in-memory preset list in step with a CRC-prefixed CSV file held on the controller. When
 * the controller's preset-file time differs from the saved time, the file is pulled, stripped of
 * its CRC and parsed. Its records are then mapped by Button into the saved Preset1 to Preset4
 * values, with defaults for missing buttons, and PresetsLoaded fires. Edits go the other way: the
 * local CSV is rewritten, given a CRC, pushed, and the current time value is recorded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using CsvHelper;
using CsvHelper.Configuration;
using Velmezo.SD7.App.Maui.Utils.DataModels;
using Velmezo.SD7.Parameters.FileParameters;
using RenviRio.Communication;
using RenviRio.FileOperations;
using RenviRio.Reprogramming;
using RenviRio.Reprogramming.Operators;
using System;
using System.Linq;
using Common.Tools;

namespace Velmezo.SD7.App.Maui
{
    public class PresetFile : IPresetsFile
    {
        private readonly ILog _logger;
        /// <summary>
        /// Static so the static helpers below can reach them; each construction replaces them for
        /// every instance.
        /// </summary>
        private static ILocalFileIO _localFileIo;
        private static ICrcFileService _crcFileService;
        private readonly IFileParameter _fileParameter;
        private readonly IVelmezoSavedProperties _savedProperties;
        private readonly IControllerFileIO _controllerFileIo;
        private readonly List<Preset> _presetList = new();
        public event EventHandler PresetsLoaded;
        
        public PresetFile(ILogProvider logProvider, ILocalFileIO localFileIo, ICrcFileService crcFileService, IFileParameter fileParameter, IVelmezoSavedProperties savedProperties, IControllerFileIO controllerFileIo)
        {
            _logger = logProvider.GetLogger<PresetFile>();
            _localFileIo = localFileIo;
            _crcFileService = crcFileService;
            _fileParameter = fileParameter;
            _savedProperties = savedProperties;
            _controllerFileIo = controllerFileIo;
            // Subscribing here means any later change of the controller's preset time triggers a
            // pull without a caller asking.
            _fileParameter.PropertyChanged += _fileParameter_PropertyChanged;
        }

        private async void _fileParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_fileParameter.PresetFileTimeValue))
            {
                await GetPresetsFile();
            }
        }
        
        public async Task GetPresetsFile()
        {
            // The saved time starts at long.MinValue, so the first check normally finds a
            // difference and pulls.
            if((long)_fileParameter.PresetFileTimeValue != _savedProperties.PresetFileTime)
            {
                _logger.Info("New Presets File Detected");
                if ((await _controllerFileIo.PullFileFromControllerWithRetries("pres.csv",
                        _localFileIo.GetStorageDirectory(DirectoryType.Controller), 3, 500, "pres.csv", CrcPosition.Prepend)).ResultCode == ControllerFileOperationResult.Success)
                {
                    // The saved time is updated only after a successful pull, so a failed pull is
                    // tried again on the next call or change.
                    _savedProperties.PresetFileTime = _fileParameter.PresetFileTimeValue;
                    GetFileAndLoadPresetRecords();
                }
            }
        }

        /// <summary>
        /// Removes the leading CRC before CsvHelper reads the stream, so the parser sees only the
        /// header and rows.
        /// </summary>
        private static List<Preset> RemoveCrcAndGetRecordsFromCsv(string filepath)
        {
            using (var fileStream = _localFileIo.OpenFileForReading(filepath))
            using (var strippedStream = _crcFileService.RemoveCrc(fileStream, CrcPosition.Prepend))
            using (var streamReader = new StreamReader(strippedStream))
            using (var csv = new CsvReader(streamReader, CultureInfo.InvariantCulture))
            {
                // GetRecords is lazy, so ToList must run here, before the using blocks dispose the
                // streams it reads from.
                return csv.GetRecords<Preset>().ToList();
            }
        }

        public void GetFileAndLoadPresetRecords()
        {
            string filepath = Path.Combine(_localFileIo.GetStorageDirectory(DirectoryType.Controller), "pres.csv");
            // Without a local copy, the list and saved presets stay as they are and PresetsLoaded
            // does not fire.
            if (!_localFileIo.FileExists(filepath))
            {
                return;
            }

            List<Preset> records = RemoveCrcAndGetRecordsFromCsv(filepath);
            PopulatePresetList(records);
        }

        /// <summary>
        /// Replaces the list with the given records and writes buttons 1 to 4 to saved properties.
        /// A later record with the same button overwrites the saved value while both stay in the
        /// list. Records with other button numbers are kept in the list only.
        /// </summary>
        private void PopulatePresetList(List<Preset> presetRecords)
        {
            _presetList.Clear();
            foreach (var preset in presetRecords)
            {
                _presetList.Add(preset);
                switch (preset.Button)
                {
                    case 1: _savedProperties.Preset1Value = preset;
                        break;
                    case 2: _savedProperties.Preset2Value = preset;
                        break;
                    case 3: _savedProperties.Preset3Value = preset;
                        break;
                    case 4: _savedProperties.Preset4Value = preset;
                        break;
                }
            }
            SetDefaultPresets();
            PresetsLoaded?.Invoke(this, EventArgs.Empty);
        }
        
        public List<Preset> GetPresetRecords()
        {
            // Returns the live list, not a copy, so callers see later reloads and edits.
            return _presetList;
        }

        public async void MainPagePresetButtonUpdate(Preset preset)
        {
            // Matches by Name and takes only the first hit; if nothing matches, the file is still
            // rewritten and pushed unchanged.
            var presetToUpdate = _presetList.FirstOrDefault(p => p.Name == preset.Name);
            if (presetToUpdate != null)
            {
                presetToUpdate.DownPressure = preset.DownPressure;
                presetToUpdate.Tine = preset.Tine;
                presetToUpdate.Pitch = preset.Pitch;
            }
            await SendPresetsFile();
        }

        private async Task SendPresetsFile()
        {
            var filepath = Path.Combine(_localFileIo.GetStorageDirectory(DirectoryType.Controller), "pres.csv");
            _localFileIo.DeleteFile(filepath);
            // Order matters: the CSV must be fully written and closed before the CRC is computed
            // over it and prepended.
            WriteToFile(filepath);
            PrependCrcStream(filepath);
            if ((await _controllerFileIo.PushFileToControllerWithRetries("pres.csv",
                    _localFileIo.GetStorageDirectory(DirectoryType.Controller), 3, 500, "pres.csv")).ResultCode == ControllerFileOperationResult.Success)
            {
                // Recording the current time value makes GetPresetsFile treat that value as in
                // sync, instead of pulling the just-pushed file back.
                _savedProperties.PresetFileTime = _fileParameter.PresetFileTimeValue;
                _logger.Info("Presets File Sent Successfully");
            }
        }

        /// <summary>
        /// Appends a default preset, also stored in saved properties, for each of buttons 1 to 4
        /// that no list entry claims. For example, records for buttons 1 and 3 yield Preset 2 and
        /// Preset 4 appended at the end.
        /// </summary>
        private void SetDefaultPresets()
        {
            bool preset1 = false;
            bool preset2 = false;
            bool preset3 = false;
            bool preset4 = false;
            foreach (var preset in _presetList)
            {
                switch (preset.Button)
                {
                    case 1: preset1 = true;
                        break;
                    case 2: preset2 = true;
                        break;
                    case 3: preset3 = true;
                        break;
                    case 4: preset4 = true;
                        break;
                }
            }

            // Gap-filling defaults use Tine 0, unlike the Tine 45 defaults in
            // VelmezoSavedProperties.
            if (!preset1)
            {
                var tempPreset = new Preset()
                    { Name = "Preset 1", DownPressure = 0, Tine = 0, Pitch = 0, Button = 1 };
                _savedProperties.Preset1Value = tempPreset;
                _presetList.Add(tempPreset);
            }
            if (!preset2)
            {
                var tempPreset = new Preset()
                    { Name = "Preset 2", DownPressure = 0, Tine = 0, Pitch = 0, Button = 2 };
                _savedProperties.Preset2Value = tempPreset;
                _presetList.Add(tempPreset);
            }
            if (!preset3)
            {
                var tempPreset = new Preset()
                    { Name = "Preset 3", DownPressure = 0, Tine = 0, Pitch = 0, Button = 3 };
                _savedProperties.Preset3Value = tempPreset;
                _presetList.Add(tempPreset);
            }
            if (!preset4)
            {
                var tempPreset = new Preset()
                    { Name = "Preset 4", DownPressure = 0, Tine = 0, Pitch = 0, Button = 4 };
                _savedProperties.Preset4Value = tempPreset;
                _presetList.Add(tempPreset);
            }
        }

        public async Task SavePresets(List<Preset> newPresets)
        {
            // The new list is applied locally and saved before the push, so it stays in effect
            // even if the push fails.
            PopulatePresetList(newPresets);
            await SendPresetsFile();
        }

        private void WriteToFile(string filepath)
        {
            using (var fileStream = _localFileIo.OpenFileForWritingNew(filepath))
            using (var streamWriter = new StreamWriter(fileStream))
            using (var csv = new CsvWriter(streamWriter, CultureInfo.InvariantCulture))
            {
                // Writes a header row, then one row per preset, with invariant culture so numbers
                // format the same on every device.
                csv.WriteRecords(_presetList);
            }
        }

        private static void PrependCrcStream(string filepath)
        {
            using (var stream = _localFileIo.OpenFileForWritingExisting(filepath))
            using (var newStream = _crcFileService.PrependCrc(stream))
            {
                // Both streams are rewound, so the prefixed content is read from its start and
                // written over the file from offset 0.
                newStream.Seek(0, SeekOrigin.Begin);
                stream.Seek(0, SeekOrigin.Begin);
                newStream.CopyTo(stream);
            }
        }
    }
}
