using Velmezo.SD7.App.Maui.Utils.DataModels;
using Velmezo.SD7.Parameters;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// Reads and writes the presets file and updates the main page preset buttons.
    /// </summary>
    public interface IPresetsFile
    {
        void GetFileAndLoadPresetRecords();
        Task GetPresetsFile();
        List<Preset> GetPresetRecords();
        void MainPagePresetButtonUpdate(Preset preset);
        /// <summary>
        /// Replaces the saved presets with the given list.
        /// </summary>
        Task SavePresets(List<Preset> newPresets);
        /// <summary>
        /// Raised once a loaded or saved list has filled the four preset slots.
        /// </summary>
        event EventHandler PresetsLoaded;
    }
}
