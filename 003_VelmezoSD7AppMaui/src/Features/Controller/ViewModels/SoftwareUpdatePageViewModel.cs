/*
 * Lists the firmware images embedded in the app assembly, preselects one, and on command sends it
 * to the connected controller. The constructor builds the list once. The reprogrammer's status
 * event appends a line to Progress on the main thread. The Reprogram command asks for
 * confirmation, sets IsBusy so it cannot run twice, awaits the reprogrammer, logs the final code
 * and shows it in an alert.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenviRio.Communication;
using RenviRio.Reprogramming;

namespace Velmezo.SD7.App.Maui.Features.Controller.ViewModels;

/// <summary>
/// Reprograms the controller with a firmware image the app carries (an embedded resource named
/// like "1.2.3+b00042.bin"), the one for the controller version the app expects first. The steps
/// the reprogrammer reports are listed as they come.
/// </summary>
public partial class SoftwareUpdatePageViewModel : NavigationAwareBaseViewModel
{
    private readonly IReprogrammer _reprogrammer;
    private readonly IDeviceConnection _deviceConnection;
    private readonly IUserDialogs _userDialogs;
    private readonly ILog _logger;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ReprogramCommand))]
    private FirmwareFile _selectedFirmware;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ReprogramCommand))]
    private bool _isBusy;

    public SoftwareUpdatePageViewModel(IAppNavigator appNavigator, IReprogrammer reprogrammer, IDeviceConnection deviceConnection,
        IUserDialogs userDialogs, IVelmezoSavedProperties savedProperties, ILogProvider logProvider) : base(appNavigator)
    {
        _reprogrammer = reprogrammer;
        _deviceConnection = deviceConnection;
        _userDialogs = userDialogs;
        _logger = logProvider.GetLogger<SoftwareUpdatePageViewModel>();
        var assembly = typeof(SoftwareUpdatePageViewModel).Assembly;
        // Only resource names the regex matches become entries, and each match is handed to
        // FirmwareFile with its name.
        var regex = FirmwareFile.MakeRegex(string.Empty, ".bin");
        var expected = savedProperties.ExpectedControllerVersion.ToString();
        // Sorting on a bool in descending order puts files whose version text equals the expected
        // controller version first. LINQ ordering is stable, so the rest keep the manifest order.
        // For example, expected 1.2.3 with resources 1.2.2 then 1.2.3 gives 1.2.3, 1.2.2.
        FirmwareFiles = assembly.GetManifestResourceNames()
            .Select(name => (name, match: regex.Match(name)))
            .Where(r => r.match.Success)
            .Select(r => new FirmwareFile(assembly, r.name, r.match))
            .OrderByDescending(f => f.Version.ToString() == expected)
            .ToList();
        // This is null when no resource matched, and CanReprogram then keeps ReprogramCommand
        // disabled.
        SelectedFirmware = FirmwareFiles.FirstOrDefault();
        // Status events may arrive off the UI thread, so the line is added on the main thread.
        // With no status code the line shows the state and percentage; otherwise it shows the
        // state and the code.
        _reprogrammer.ReprogramStatusUpdate += (_, e) => MainThread.BeginInvokeOnMainThread(() =>
            Progress.Add(e.CurrentStatus == ReprogramStatusCode.None ? $"{e.CurrentState} {e.PercentageComplete} %" : $"{e.CurrentState}: {e.CurrentStatus}"));
    }

    public IReadOnlyList<FirmwareFile> FirmwareFiles { get; }

    public ObservableCollection<string> Progress { get; } = new();

    private bool CanReprogram => SelectedFirmware != null && !IsBusy;

    [RelayCommand(CanExecute = nameof(CanReprogram))]
    private async Task Reprogram()
    {
        if (!await _userDialogs.ConfirmAsync($"Reprogram the controller with {SelectedFirmware}?", "Reprogram", "Yes", "No"))
            return;
        // IsBusy raises CanExecuteChanged for ReprogramCommand, which disables the button while
        // the reprogrammer is awaited.
        IsBusy = true;
        Progress.Clear();
        var result = await _reprogrammer.StartReprogramAsync(_deviceConnection, SelectedFirmware.Name, SelectedFirmware.GetBytes());
        _logger.Info($"Reprogramming with {SelectedFirmware} ended: {result}");
        IsBusy = false;
        await _userDialogs.AlertAsync(result == ReprogramStatusCode.Successful ? "The controller was reprogrammed." : $"Reprogramming failed: {result}");
    }
}
