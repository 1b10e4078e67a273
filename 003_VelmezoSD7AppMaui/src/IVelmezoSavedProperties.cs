/*
 * Persisted app settings: terms acceptance, four preset slots with a file time, read-only expected
 * controller software identity, and the last diagnostics download together with a serial number.
 */
using Velmezo.SD7.App.Maui.Utils.DataModels;
using RenviRio.Protocol;
using System.Collections.Generic;
using System.Net.Http.Json;

namespace Velmezo.SD7.App.Maui
{
    public interface IVelmezoSavedProperties
    {
        //Terms and Conditions
        bool AcceptedTermsAndConditions { get; set; }

        #region Presets
        /// <summary>
        /// The file time is stored as a long, and the four preset slots below sit beside it.
        /// </summary>
        long PresetFileTime { get; set; }
        Preset Preset1Value { get; set; }
        Preset Preset2Value { get; set; }
        Preset Preset3Value { get; set; }
        Preset Preset4Value { get; set; }
        #endregion //Presets

        #region Software
        /// <summary>
        /// The software members have only getters, so callers cannot change them through this
        /// interface.
        /// </summary>
        IReadOnlyList<uint> BootloaderSoftwarePartNumbers { get; }
        uint ExpectedControllerPartNumber { get; }
        SoftwareVersion ExpectedControllerVersion { get; }
        #endregion //Software

        #region Diagnostics
        /// <summary>
        /// Both diagnostics members are settable, unlike the software members.
        /// </summary>
        DiagnosticsInformation LastControllerDiagnosticsLogsDownload { get; set; }
        string HarrowSerialNumber { get; set; }
        #endregion



    }
}
