/*
 * Fills an add-or-edit preset form from the navigation query and lets the user step or type down
 * pressure, pitch and tine within fixed limits. It then hands the result to the add, edit or
 * delete delegate the caller supplied. OnInit must run first, because it sets the index and
 * delegates that Save and Delete call.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui.Features.Presets.Models;
using Velmezo.SD7.App.Maui.Utils.DataModels;
using Velmezo.SD7.Parameters.MainParameters;

namespace Velmezo.SD7.App.Maui.Features.Presets.ViewModels;

/// <summary>
/// The add and edit form of a preset. The presets page hands it (by navigation query) the preset
/// and its index, the mode ("ADD" or "EDIT") and the save and delete actions it calls; a save or
/// delete that the presets page accepts goes back to that page. Values change in steps of the
/// controller's preset step size within the dashboard's limits, or by a typed value.
/// </summary>
public partial class PresetsFormPageViewModel : NavigationAwareBaseViewModel
{
    private readonly IUserDialogs _userDialogs;
    private readonly IMainParameter _mainParameter;
    private readonly IPresetsFile _presetsFile;
    /// <summary>
    /// Taken from the query and passed back unchanged to the edit and delete delegates.
    /// </summary>
    private int _index;
    /// <summary>
    /// Set in OnInit from optional query entries; each is null when its key is absent.
    /// </summary>
    private Func<Preset, Task<bool>> _saveAdd;
    private Func<Preset, int, Task<bool>> _saveEdit;
    private Func<int, Task<bool>> _saveDelete;

    [ObservableProperty] private string _pageTitle;
    [ObservableProperty] private string _name;
    [ObservableProperty] private List<PresetButton> _buttonOptions;
    [ObservableProperty] private PresetButton _button;
    [ObservableProperty] private decimal _downPressure;
    [ObservableProperty] private decimal _pitch;
    [ObservableProperty] private decimal _tine;
    [ObservableProperty] private bool _canDelete;

    public PresetsFormPageViewModel(IAppNavigator appNavigator, IUserDialogs userDialogs, IMainParameter mainParameter, IPresetsFile presetsFile)
        : base(appNavigator)
    {
        _userDialogs = userDialogs;
        _mainParameter = mainParameter;
        _presetsFile = presetsFile;
    }

    protected override void OnInit(IDictionary<string, object> query)
    {
        // SelectedPreset must be a Tuple<Preset, int> and PageMode a string, or the cast throws;
        // any mode other than "EDIT" counts as add.
        var (preset, index) = (Tuple<Preset, int>)query["SelectedPreset"];
        CanDelete = (string)query["PageMode"] == "EDIT";
        _index = index;
        _saveAdd = query.TryGetValue("SaveAddAction", out var add) ? (Func<Preset, Task<bool>>)add : null;
        _saveEdit = query.TryGetValue("SaveEditAction", out var edit) ? (Func<Preset, int, Task<bool>>)edit : null;
        _saveDelete = query.TryGetValue("SaveDeleteAction", out var delete) ? (Func<int, Task<bool>>)delete : null;
        PageTitle = CanDelete ? $"Edit {preset.Name}" : "Add Preset";
        Name = preset.Name;
        DownPressure = preset.DownPressure;
        Pitch = preset.Pitch;
        Tine = preset.Tine;
        // Button 0 is no button; 1 to 4 show the preset on each now.
        var records = _presetsFile.GetPresetRecords();
        // For example, if the record on button 2 is named Corn, the options read None, Empty,
        // Corn, Empty, Empty.
        ButtonOptions = Enumerable.Range(0, 5).Select(i => new PresetButton
        {
            Index = i,
            CurrentName = i == 0 ? "None" : records.FirstOrDefault(p => p.Button == i)?.Name ?? "Empty",
        }).ToList();
        // A preset button outside 0 to 4 falls back to the None option.
        Button = ButtonOptions.FirstOrDefault(b => b.Index == preset.Button) ?? ButtonOptions[0];
    }

    [RelayCommand]
    private async Task Save()
    {
        // A null name becomes empty and is rejected below; no selected button saves as 0.
        var preset = new Preset(Name?.Trim() ?? string.Empty, DownPressure, Pitch, Tine, Button?.Index ?? 0);
        if (preset.Name.Length == 0)
        {
            await _userDialogs.AlertAsync("A preset needs a name.");
            return;
        }

        // CanDelete doubles as the edit-mode flag; when the delegate returns false the form stays
        // open with its values.
        if (CanDelete ? await _saveEdit(preset, _index) : await _saveAdd(preset))
            await AppNavigator.GoBackAsync();
    }

    [RelayCommand]
    private async Task Delete()
    {
        if (await _saveDelete(_index))
            await AppNavigator.GoBackAsync();
    }

    /// <summary>
    /// Below zero is the off marker, so increasing from off lands on 0; otherwise it steps up,
    /// capped at 10 (9.8 with step 0.5 gives 10).
    /// </summary>
    [RelayCommand] private void IncreaseDownPressure() => DownPressure = DownPressure < 0 ? 0 : Math.Min(DownPressure + _mainParameter.PresetStepSizeValue, 10);
    /// <summary>
    /// From 0 or below it goes to -0.1 (off); otherwise it steps down but stops at 0, so 0.3 with
    /// step 0.5 gives 0 and the next press gives off.
    /// </summary>
    [RelayCommand] private void DecreaseDownPressure() => DownPressure = DownPressure <= 0 ? -0.1M : Math.Max(DownPressure - _mainParameter.PresetStepSizeValue, 0);
    [RelayCommand] private void IncreasePitch() => Pitch = Math.Min(Pitch + _mainParameter.PresetStepSizeValue, 5);
    [RelayCommand] private void DecreasePitch() => Pitch = Math.Max(Pitch - _mainParameter.PresetStepSizeValue, -5);
    [RelayCommand] private void IncreaseTine() => Tine = Math.Min(Tine + _mainParameter.PresetStepSizeValue, 10);
    [RelayCommand] private void DecreaseTine() => Tine = Math.Max(Tine - _mainParameter.PresetStepSizeValue, 0);

    /// <summary>
    /// The typed range starts at 0, so typing cannot set off.
    /// </summary>
    [RelayCommand] private async Task EditDownPressure() => DownPressure = await Ask(ResourceStrings.DownPressure, 0, 10, DownPressure);
    [RelayCommand] private async Task EditPitch() => Pitch = await Ask(ResourceStrings.PitchDashboardLabel, -5, 5, Pitch);
    [RelayCommand] private async Task EditTine() => Tine = await Ask(ResourceStrings.TineDashboardLabel, 0, 10, Tine);

    /// <summary>
    /// The typed value when it lies within the limits, otherwise (or on cancel) the current one.
    /// </summary>
    private async Task<decimal> Ask(string title, decimal min, decimal max, decimal current)
    {
        var result = await _userDialogs.PromptAsync(new PromptConfig
        {
            Title = $"{title} ({min} - {max})",
            OkText = ResourceStrings.Save,
            CancelText = ResourceStrings.Cancel,
            InputType = InputType.DecimalNumber,
        });
        // Parsing uses the current culture; unparsable or out-of-range text such as 12 for tine
        // (max 10) keeps the current value.
        return result.Ok && decimal.TryParse(result.Text, out var value) && value >= min && value <= max ? value : current;
    }
}
