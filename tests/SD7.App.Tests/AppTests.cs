using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using ControllerStandIn;
using Microsoft.Maui.Storage;
using netDumbster.smtp;
using PhoneOs;
using RenviRio.Communication;
using RenviRio.FileOperations;
using Velmezo.SD7.App.Maui;
using Velmezo.SD7.App.Maui.Features.About.Pages;
using Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;
using Velmezo.SD7.App.Maui.Features.Controller.ViewModels;
using Velmezo.SD7.App.Maui.Features.Dashboard.Pages;
using Velmezo.SD7.App.Maui.Features.Presets.Pages;
using Velmezo.SD7.App.Maui.Utils.DataModels;

namespace SD7.App.Tests;

/// <summary>The host runs one phone per process, so the app's tests run one after another.</summary>
[CollectionDefinition("phone", DisableParallelization = true)]
public class PhoneCollection
{
}

/// <summary>The SD7 app started as the phone does, against the controller stand-in.</summary>
[Collection("phone")]
public sealed class AppTests : IDisposable
{
    private readonly string _controllerFiles = Directory.CreateTempSubdirectory("sd7-controller-").FullName;
    private readonly ControllerServer _controller;
    // The page the app checks for internet before it mails: any answer counts.
    private readonly HttpListener _internet = new();
    /// <summary>
    /// Stays null until Start, which is why Dispose uses null-conditional access.
    /// </summary>
    private Phone _phone;

    public AppTests()
    {
        _controller = new ControllerServer(0, _controllerFiles);
        _controller.Start();
        // A free port is taken first, since the listener prefix needs an explicit port.
        _internet.Prefixes.Add($"http://127.0.0.1:{FreePort()}/");
        _internet.Start();
        // Answers each request by closing its response, for as long as the listener runs; Close in
        // Dispose ends the loop.
        _ = Task.Run(async () =>
        {
            while (_internet.IsListening)
                (await _internet.GetContextAsync()).Response.Close();
        });
        // The default identity for every test; tests that need another part or an older version
        // overwrite it before Start.
        _controller.Execute("device part 80000002");
        _controller.Execute("device version 1.0.0");
    }

    /// <summary>The process outlives the phone, so the app's polling stops with it (a killed app's would).</summary>
    public void Dispose()
    {
        // Each step is skipped when no phone was started, so a test that failed before Start still
        // disposes.
        if (_phone?.Services.GetService<ISendingEngine>() is { } engine)
            engine.Polling = false;
        (_phone?.Services.GetService<IBaseDeviceConnectionManager>() as IDisposable)?.Dispose();
        _phone?.Dispose();
        _controller.Stop();
        _internet.Close();
    }

    [Fact]
    public void Start_OpensShellOnDashboard()
    {
        Start();

        // Location is the Shell route, which for a root page carries a leading //.
        Assert.Equal("//DashboardPage", Location());
        Assert.IsType<DashboardPage>(_phone.OnUi(() => Shell.Current.CurrentPage));
    }

    [Fact]
    public void Start_WithoutAcceptedTerms_ShowsTermsUntilAccepted()
    {
        Start(acceptedTerms: false);
        Assert.Equal("//TermsAndConditionsPage", Location());

        // Accepting must move the app to the dashboard without a restart.
        _phone.OnUi(() => _phone.Services.GetRequiredService<TermsAndConditionsPageViewModel>().AcceptTermsAndConditionsCommand.ExecuteAsync(null));

        WaitFor(() => Location() == "//DashboardPage");
    }

    [Fact]
    public void Dashboard_ShowsValueTypedIntoController()
    {
        var vm = Start().Services.GetRequiredService<DashboardPageViewModel>();

        // Values are raw integers with one decimal: 55 shows as 5.5 on the dashboard.
        _controller.Execute("set down_pressure_output__down_pressure_output 55");

        WaitFor(() => vm.DeviceConnected && vm.MainParameter.DownPressureValue == 5.5m);
    }

    [Fact]
    public void Faults_ListControllerErrorUntilCleared()
    {
        var faults = Start().Services.GetRequiredService<IFaultCollectionProvider>();

        _controller.Execute("set pitch_sensor__error 1");
        WaitFor(() => faults.ActiveFaults.OfType<PitchSensorFault>().Any());

        _controller.Execute("set pitch_sensor__error 0");
        WaitFor(() => !faults.ActiveFaults.OfType<PitchSensorFault>().Any());
    }

    [Fact]
    public void Faults_OtherProductsControllerRaisesFaultAndAlert()
    {
        // A part number other than the default makes the app raise the wrong-product fault and its
        // dialog.
        _controller.Execute("device part 12345");
        var faults = Start().Services.GetRequiredService<IFaultCollectionProvider>();

        WaitFor(() => faults.ActiveFaults.OfType<ControllerProgrammedWithDifferentVelmezoProductFault>().Any());
        Assert.Contains(_phone.Dialogs, d => d.Message == "Wrong controller connected");
    }


    [Fact]
    public void Dashboard_GaugePlus_ReachesController()
    {
        // Raw 5 is a step of 0.5, which the dashboard must have read before the tap.
        _controller.Execute("set preset_step_size 5");
        Start();
        WaitFor(() => _phone.Services.GetRequiredService<DashboardPageViewModel>().MainParameter.PresetStepSizeValue == 0.5m);
        InFieldMode();

        Tap("Button: +");

        // One press of + at 0.5 per step is expected to land as raw 5 on the controller.
        WaitForController("active_preset__down_pressure", 5);
    }

    [Fact]
    public void ManualControl_PressAndRelease_SendCommand()
    {
        Start();
        _phone.Run("open //ManualControlPage");

        // Element turns the screen text into the host's element number, which press and release
        // take.
        var left = Element("ImageButton: File: caret_left_solid.png");
        _phone.Run($"press {left}");
        // Holding the button sets the manual increase flag to 1, and releasing it clears the flag
        // back to 0.
        WaitForController("left_wheel_output__manual_increase", 1);
        _phone.Run($"release {left}");
        WaitForController("left_wheel_output__manual_increase", 0);
    }

    [Fact]
    public void Presets_SavedToControllerFile_AndAppliedFromDashboard()
    {
        var presets = Start().Services.GetRequiredService<PresetsPageViewModel>();

        // SaveAdd runs on the UI thread and returns a Task<bool> that must complete true within 30
        // s.
        var saved = _phone.OnUi(() => presets.SaveAdd(new Preset("Wheat", 1.5m, 0.5m, 2m, 1)));
        Assert.True(saved.Wait(TimeSpan.FromSeconds(30)) && saved.Result);
        // The row holds name, down pressure, pitch, tine and button, the same order as the header
        // below.
        Assert.Contains("Wheat,1.5,0.5,2,1", File.ReadAllText(Path.Combine(_controllerFiles, "pres.csv")));

        InFieldMode();
        var send = _phone.Services.GetRequiredService<DashboardPageViewModel>().SendPreset1Command;
        _phone.OnUi(() => { send.Execute(null); return 0; });
        // Preset 1 is Wheat: a down pressure of 1.5 becomes raw 15 and a tine of 2 becomes raw 20.
        WaitForController("active_preset__down_pressure", 15);
        WaitForController("active_preset__tine_angle", 20);

        // The controller's own file (CRC in front), pulled on a new preset file time.
        var pulled = "Name,DownPressure,Pitch,Tine,Button\nBarley,1,0,1,1\n"u8.ToArray();
        // Four CRC bytes from BitConverter, in the machine's byte order, precede the CSV text.
        File.WriteAllBytes(Path.Combine(_controllerFiles, "pres.csv"), [.. BitConverter.GetBytes(Crc32.calculate_crc32(0xFFFFFFFF, ref pulled, 0, pulled.Length)), .. pulled]);
        // Changing preset_file_time makes the app pull the file again, after which Barley shows as
        // a preset button.
        _controller.Execute("set preset_file_time 100");
        WaitForScreen("Button: Barley");
    }

    [Fact]
    public void Presets_Offline_ShowFaultAndSendNothing()
    {
        var presets = Start().Services.GetRequiredService<PresetsPageViewModel>();
        _phone.Run("open //PresetsPage");
        // With the controller gone the app is offline and must raise the offline-presets fault.
        _controller.Stop();
        var faults = _phone.Services.GetRequiredService<IFaultCollectionProvider>();
        WaitFor(() => faults.ActiveFaults.OfType<CannotSavePresetsWhenOfflineFault>().Any());

        // Only completion is asserted; the file check below shows that nothing reached the
        // controller.
        Assert.True(_phone.OnUi(() => presets.SaveAdd(new Preset("Wheat", 1.5m, 0.5m, 2m, 1))).Wait(TimeSpan.FromSeconds(30)));

        Assert.False(File.Exists(Path.Combine(_controllerFiles, "pres.csv")));
    }

    [Fact]
    public void Calibration_SetMaxAngle_WritesSensorAngle()
    {
        // Raw 123 shows as 12.3 on the calibration page.
        _controller.Execute("set tine_sensor__absolute_angle 123");
        Start();
        _phone.Run("open //TineCalibrationPage");
        WaitFor(() => _phone.Show().Contains("Angle: 12.3"));

        Tap("Button: Set");

        // Set writes the current absolute angle, raw 123, as the max angle.
        WaitForController("tine_sensor__max_angle", 123);

        // No to "Complete Calibration?" keeps the app on the calibration page.
        _phone.Run("open //DiagnosticsPage");
        _phone.Run("answer No");
        Assert.Equal("//TineCalibrationPage", Location());

        // The diagnostics page's read-only reading of the same sensor follows a second value.
        _phone.Run("open //DiagnosticsPage");
        // Yes lets the navigation go on to diagnostics.
        _phone.Run("answer Yes");
        _controller.Execute("set tine_sensor__absolute_angle 222");
        // Raw 222 shows as 22.2 in the page's unlabelled entry.
        WaitForScreen("Entry '': 22.2");
    }

    [Fact]
    public void GeneralSettings_ReachController_AndZeroStepIsRefused()
    {
        Start();
        _phone.Run("open //GeneralPage");
        // The same element number is reused for both picks.
        var list = Element("List:");

        // Picking row 1 opens a prompt for the step, and the next answer fills it.
        _phone.Run($"pick {list} 1");
        // Zero is refused with a dialog that must be dismissed before the next pick.
        _phone.Run("answer 0");
        Assert.Contains(_phone.Dialogs, d => d.Message == "Preset should not be zero");
        _phone.Run("answer Ok");
        _phone.Run($"pick {list} 1");
        _phone.Run("answer 1.5");
        // 1.5 at one decimal is raw 15.
        WaitForController("preset_step_size", 15);
    }

    [Fact]
    public void SoftwareUpdate_ReprogramsWithPlaceholder_AndControllerReportsItsVersion()
    {
        Reprogram();

        // Reprogramming takes a while, so this wait allows 60 s.
        WaitFor(() => _phone.Dialogs.Any(d => d.Message == "The controller was reprogrammed."), 60);
        Assert.Equal("1.0.0.1", _controller.Identity.ApplicationSoftwareVersion.ToString());
        _phone.Run("open 1");
        Assert.Equal("//DashboardPage", Location());
    }

    [Fact]
    public void SoftwareUpdate_SilentController_EndsWithNoResponse()
    {
        // Muting between opening the update page and tapping Reprogram lets the page load but
        // leaves the run unanswered.
        Reprogram(() => _controller.Execute("mute on"));

        WaitFor(() => _phone.Dialogs.Any(d => d.Message == "Reprogramming failed: NO_RESPONSE"), 60);
    }

    [Fact]
    public void SendDiagnostics_MailsZippedLogsWithControllerLogs()
    {
        File.WriteAllText(Path.Combine(_controllerFiles, "debug.log"), "controller log line");
        var port = FreePort();
        // Listens on the port that the preferences give the app, and is disposed at the end of the
        // test.
        using var smtp = SimpleSmtpServer.Start(port);
        Start(smtpPort: port);
        OpenSendDiagnostics();

        Tap("Button: Download Controller Logs");
        // The download is written under the app's data directory, in Velmezo_SD7/Controller_Logs.
        WaitFor(() => File.Exists(Path.Combine(FileSystem.AppDataDirectory, "Velmezo_SD7", "Controller_Logs", "debug.log")));
        _controller.Stop();
        // Waits until the Email button shows as enabled with the controller gone.
        WaitForScreen("Button: Email");

        Tap("Button: Email");
        // The answer fills the description prompt and must appear in the mail body.
        _phone.Run("answer The pitch sensor reads zero");

        WaitFor(() => smtp.ReceivedEmailCount == 1, 30);
        var mail = smtp.ReceivedEmail[0].Data;
        Assert.Contains("The pitch sensor reads zero", mail);
        // The attachment name may be quoted or bare in the MIME header.
        Assert.Matches("filename=\"?VelmezoSD7_.*\\.zip", mail);
    }

    [Fact]
    public void SendDiagnostics_NoMailServer_ShowsFailure()
    {
        // Nothing listens on a fresh free port, so sending fails.
        Start(smtpPort: FreePort());
        OpenSendDiagnostics();
        _controller.Stop();
        WaitForScreen("Button: Email");

        Tap("Button: Email");
        _phone.Run("answer Nothing works");

        WaitFor(() => _phone.Dialogs.Any(d => d.Title == "Sending Email Failed"), 30);
    }

    /// <summary>
    /// The harrow reports field mode. The parameters are one set per process (ParameterFactory), so an
    /// earlier test's phone may have read the same fold state already: it changes once first.
    /// </summary>
    private void InFieldMode()
    {
        _controller.Execute("set current_fold_state 2");
        // Waiting for Transition proves the app saw a change before Field is set.
        WaitForScreen("Label: Fold state: Transition");
        _controller.Execute("set current_fold_state 0");
        WaitForScreen("Label: Fold state: Field");
    }

    /// <summary>Opens the diagnostics page connected, once the busy spell of its appearing (which shows the last download) is over.</summary>
    private void OpenSendDiagnostics()
    {
        _phone.Run("open //SendDiagnosticsPage");
        WaitForScreen("Button: Download Controller Logs");
        var end = DateTime.UtcNow.AddSeconds(30);
        while (!_phone.Show().Contains("] Label: Last controller logs download:"))
        {
            Assert.True(DateTime.UtcNow < end, "the page stays busy");
            Thread.Sleep(100);
        }
    }

    /// <summary>The controller runs an older version: the mismatch fault's action opens the update page.</summary>
    private void Reprogram(Action beforeTap = null)
    {
        _controller.Execute("device version 0.9.0");
        Start();
        WaitForScreen("Button: Fault mismatch software message");
        Tap("Button: Fault mismatch software message");
        _phone.Run("answer Take me there");
        beforeTap?.Invoke();
        Tap("Button: Reprogram");
        _phone.Run("answer Yes");
    }

    /// <summary>
    /// The host's preferences file points the app at the stand-in (the app reads the address while
    /// it is built) and says whether the terms were accepted.
    /// </summary>
    private Phone Start(bool acceptedTerms = true, int smtpPort = 25)
    {
        // A fresh app folder for each start, so no preferences or files carry over from an earlier
        // phone.
        var folder = Directory.CreateTempSubdirectory("sd7-app-").FullName;
        var preferences = new Dictionary<string, string>
        {
            ["ControllerAddress"] = "127.0.0.1",
            ["ControllerPort"] = _controller.Port.ToString(),
            ["TERMS_AND_CONDITIONS_KEY"] = acceptedTerms.ToString(),
            ["SmtpHost"] = "127.0.0.1",
            ["SmtpPort"] = smtpPort.ToString(),
            ["InternetCheckUrl"] = _internet.Prefixes.Single(),
        };
        File.WriteAllText(Path.Combine(folder, "shared_prefs.json"), JsonSerializer.Serialize(new Dictionary<string, object> { [""] = preferences }));
        _phone = PhoneHost.Start(MauiProgram.CreateMauiApp, folder);
        // The first Show renders the opening page before the test asks for anything.
        _phone.Show();
        return _phone;
    }

    private string Location() => _phone.OnUi(() => Shell.Current.CurrentState.Location.OriginalString);

    /// <summary>The number the host gives the first element shown as this text.</summary>
    private int Element(string text)
    {
        var screen = _phone.Show();
        // Screen lines read "[n] text": for "[7] Button: Set" and the text "Button: Set" it
        // returns 7. Only the line start is anchored, so longer lines that begin with the text
        // match too.
        var match = Regex.Match(screen, $@"^\[(\d+)\] {Regex.Escape(text)}", RegexOptions.Multiline);
        Assert.True(match.Success, $"no {text} on the screen:\n{screen}");
        return int.Parse(match.Groups[1].Value);
    }

    private void Tap(string text) => _phone.Run($"tap {Element(text)}");

    /// <summary>Waits until the screen shows an element as this text (enabled, when it is a button).</summary>
    private void WaitForScreen(string text)
    {
        var end = DateTime.UtcNow.AddSeconds(30);
        // Anchored at the line's end as well, so the text must be all that follows the element
        // number; a line with more after it does not count.
        for (var screen = _phone.Show(); !Regex.IsMatch(screen, $@"\] {Regex.Escape(text)}$", RegexOptions.Multiline); screen = _phone.Show())
        {
            Assert.True(DateTime.UtcNow < end, $"no {text} on the screen:\n{screen}");
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// The value must be followed by a space or the end of the line, so waiting for 15 does not
    /// accept 150.
    /// </summary>
    private void WaitForController(string id, long value) => WaitFor(() => Regex.IsMatch(_controller.Execute($"show {id}"), $" = {value}( |$)"));

    /// <summary>
    /// Binds port 0, reads the port the system gave, and frees it for the caller.
    /// </summary>
    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private void WaitFor(Func<bool> condition, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        // The condition is evaluated through OnUi on every round, not on the test thread.
        while (!_phone.OnUi(condition))
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Thread.Sleep(100);
        }
    }
}
