/*
 * Drives a presets list page. On appearing, it reloads every preset record from the presets file
 * into an observable list. It also hands the form page callbacks that add, edit or delete a
 * preset. Each callback checks for name clashes, changes the list, writes the whole list back
 * through the presets file and then calls the file's reload method. Before storing a preset, it
 * clears that preset's button number from the first listed preset already holding it.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using Velmezo.SD7.App.Maui.Utils.DataModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace Velmezo.SD7.App.Maui.Features.Presets.Pages;

public partial class PresetsPageViewModel : NavigationAwareBaseViewModel
{
    /// <summary>
    /// SaveAdd refuses an add once the list already holds 50 presets.
    /// </summary>
    public const int MaxPresets = 50;

    private readonly IPresetsFile _presetsFile;
    private readonly IUserDialogs _userDialogs;
    private readonly ILog _logger;

    /// <summary>
    /// Positions in this list are the indices passed to and from the form page for edit and delete.
    /// </summary>
    [ObservableProperty] private ObservableCollection<Preset> _presetList;
    [ObservableProperty] private bool _loading;

    private Preset _selectedPreset;
    /// <summary>
    /// Setting a different value raises change notification and re-queries the edit command's
    /// CanExecute, which depends on this property; an equal value is ignored.
    /// </summary>
    public Preset SelectedPreset
    {
        get => _selectedPreset;
        set
        {
            if (Equals(value, _selectedPreset)) return;
            _selectedPreset = value;
            OnPropertyChanged(nameof(SelectedPreset));
            NavigateToEditFormCommand.NotifyCanExecuteChanged();
        }
    }

    public PresetsPageViewModel(IAppNavigator appNavigator, IPresetsFile presetsFile, IUserDialogs userDialogs, ILogProvider logProvider)
        : base(appNavigator)
    {
        _presetsFile = presetsFile;
        _userDialogs = userDialogs;
        _logger = logProvider.GetLogger<PresetsPageViewModel>();

        PresetList = new ObservableCollection<Preset>();
    }

    [RelayCommand] private async Task NavigateToAddForm()
    {
        var index = -1;     // Indicates that we are adding and not editing
        // The form gets a blank preset paired with -1, and only the add callback is passed for ADD
        // mode.
        var tuple = new Tuple<Preset, int>(new Preset("", 0.0m, 0.0m, 0.0m, 0), index);
        await Shell.Current.GoToAsync("PresetsFormPage", new Dictionary<string, object>
        {
            {"SelectedPreset", tuple},
            {"PageMode", "ADD"},
            {"SaveAddAction", new Func<Preset, Task<bool>>(SaveAdd)}
        });
    }

    /// <summary>
    /// A null selection disables the edit command.
    /// </summary>
    private bool NavigateToEditFormCanExecute => SelectedPreset != null;
    [RelayCommand(CanExecute = nameof(NavigateToEditFormCanExecute))]
    private async Task NavigateToEditForm(Preset selectedPreset)
    {
        Loading = true;
        // The index is found by name, not by reference. If no name matches, FirstOrDefault gives
        // null and IndexOf returns -1, which SaveDelete treats as not found.
        var index = PresetList.IndexOf(PresetList.FirstOrDefault(preset => preset.Name == selectedPreset.Name));
        var tuple = new Tuple<Preset, int>(selectedPreset, index);
        await Shell.Current.GoToAsync("PresetsFormPage", new Dictionary<string, object>
        {
            {"SelectedPreset", tuple},
            {"PageMode", "EDIT"},
            {"SaveEditAction", new Func<Preset, int, Task<bool>>(SaveEdit)},
            {"SaveDeleteAction", new Func<int, Task<bool>>(SaveDelete)}
        });
        Loading = false;
    }

    public async Task<bool> SaveAdd(Preset newPreset)
    {
        var success = false;
        // Any name match rejects the add; for example, adding "Warm" while "Warm" sits at position
        // 2 gives index 2, so the add is refused with a toast.
        var index = PresetList.IndexOf(PresetList.FirstOrDefault(preset => preset.Name == newPreset.Name));
        if (index != -1)
        {
            _userDialogs.Toast($"Cannot add preset - name already exists: {newPreset.Name}");
            _logger.Error($"Cannot add preset - name already exists: {newPreset}");
        }
        else if (PresetList.Count < MaxPresets)
        {
            // This runs before Add so that the new preset is not itself the match. The helper also
            // writes the list, so a successful add writes it twice.
            await UnsetPreviousPresetButton(newPreset.Button);
            PresetList.Add(newPreset);
            _userDialogs.Toast($"Added New Preset: {newPreset.Name}");
            success = true;
        }
        else
        {
            _userDialogs.Toast($"Cannot add preset - preset limit exceeded");
            _logger.Error($"Cannot add preset - preset limit exceeded: {newPreset}");
        }

        if (success)
        {
            // Only a successful add writes the copied list, and it does so on a thread-pool task;
            // the reload below runs either way.
            await Task.Run(async () => { await _presetsFile.SavePresets(new List<Preset>(PresetList)); });
        }

        _presetsFile.GetFileAndLoadPresetRecords();

        return success;
    }

    public async Task<bool> SaveEdit(Preset newPreset, int index)
    {
        var success = false;
        var indexFromName = PresetList.IndexOf(PresetList.FirstOrDefault(preset => preset.Name == newPreset.Name));
        // A name match at the edited position is allowed. For example, editing index 4 when the
        // name is found at 4 succeeds, but found at 1 it is refused.
        if (indexFromName != -1 && indexFromName != index)
        {
            _userDialogs.Toast($"Cannot have preset with duplicate name: {newPreset.Name}");
            _logger.Info($"Cannot have preset with duplicate name: {newPreset}");
        }
        else
        {
            await UnsetPreviousPresetButton(newPreset.Button);
            // Replacing the item through the indexer makes the collection raise a replace
            // notification for the page.
            PresetList[index] = newPreset;
            _userDialogs.Toast($"Modified preset: {newPreset.Name}");
            _logger.Info($"Modified preset: {newPreset}");
            success = true;
        }

        if (success)
        {
            await Task.Run(async () => { await _presetsFile.SavePresets(new List<Preset>(PresetList)); });
        }
        
        _presetsFile.GetFileAndLoadPresetRecords();

        return success;
    }

    public async Task<bool> SaveDelete(int index)
    {
        var success = false;
        // -1 comes from the edit navigation when the selected name was not found in the list.
        if (index != -1)
        {
            _userDialogs.Toast($"Deleted preset: {PresetList[index].Name}");
            _logger.Info($"Deleted preset: {PresetList[index]}");
            PresetList.RemoveAt(index);
            success = true;
        }
        else
        {
            _logger.Warn($"Attempted to delete preset which does not exist.");
        }

        if (success)
        {
            // Unlike add and edit, this write is awaited directly rather than inside Task.Run.
            await _presetsFile.SavePresets(new List<Preset>(PresetList));
        }
        
        _presetsFile.GetFileAndLoadPresetRecords();

        return success;
    }
    
    private async Task UnsetPreviousPresetButton(int buttonNumber)
    {
        // Only the first preset with this button number is cleared, by setting it to -1. The list
        // is then written even if nothing matched.
        var previousPresetOnButton = PresetList.FirstOrDefault(preset => preset.Button == buttonNumber);
        if (previousPresetOnButton != null)
        {
            // Unset
            previousPresetOnButton.Button = -1;
        }

        await _presetsFile.SavePresets(new List<Preset>(PresetList));
    }

    public override async Task OnAppearingAsync()
    {
        Loading = true;
        await base.OnAppearingAsync();
        // Records are read on a thread-pool task. The list is then cleared and refilled in the
        // order the file returns.
        var recordsReversed = await Task.Run(() => _presetsFile.GetPresetRecords());

        PresetList.Clear();
        // Clearing the selection through the setter also disables the edit command.
        SelectedPreset = null;

        foreach (var cfgRecord in recordsReversed)
        {
            PresetList.Add(cfgRecord);
        }
        Loading = false;
    }
}
