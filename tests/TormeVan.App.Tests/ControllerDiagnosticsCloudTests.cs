/*
 * Drives the app's controller, diagnostics, cloud-sync and about pages against a second
 * ControllerServer with its own folder (_cart), a CloudServer and a netDumbster SMTP server, all
 * on loopback. StartCart starts the app with preferences that point its controller port, cloud
 * URL, internet check and SMTP settings at these servers, so the app connects to _cart instead of
 * the base class's Controller. Each test ends by checking a server: a stored controller value, a
 * file in _cart's folder, a received email or the cloud's restore data. The explicit Dispose stops
 * these servers after the base teardown.
 */
using System.Net;
using System.Text.RegularExpressions;
using CloudStandIn;
using ControllerStandIn;
using netDumbster.smtp;
using PhoneOs;
using TormeVan.Maui;
using TormeVan.Maui.Features.CloudSync.Pages;
using TormeVan.Maui.Features.Controller.Pages;

namespace TormeVan.App.Tests;

/// <summary>The controller, diagnostics, cloud and about pages, against a controller stand-in with a file system,
/// the cloud stand-in and netDumbster.</summary>
[Collection("phone")]
public sealed class ControllerDiagnosticsCloudTests : AppTestBase, IDisposable
{
    /// <summary>
    /// _cart's file folder, kept apart from the base class's ControllerFiles.
    /// </summary>
    readonly string _files = Directory.CreateTempSubdirectory("tormevan-controller-").FullName;
    readonly ControllerServer _cart;
    readonly CloudServer _cloud = new(0);
    /// <summary>
    /// Bound to loopback on a random port, which StartCart reads back from its configuration.
    /// </summary>
    readonly SimpleSmtpServer _smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();

    public ControllerDiagnosticsCloudTests()
    {
        _cart = new ControllerServer(0, _files);
        _cart.Start();
        // _cart gets the same start values the base class loads into its own controller.
        foreach (var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "tormevan-values.txt")))
            if (line.Length > 0 && !line.StartsWith('#'))
                _cart.Execute(line);
        // Waited on so the cloud's Url is ready before any test passes it to the app.
        _cloud.StartAsync().Wait();
    }

    /// <summary>
    /// Re-implementing IDisposable explicitly makes a dispose through the interface run this. The
    /// base Dispose stops the app's polling and the phone before the servers the app talks to are
    /// stopped.
    /// </summary>
    void IDisposable.Dispose()
    {
        Dispose();
        _cart.Stop();
        _cloud.StopAsync().Wait();
        _smtp.Stop();
    }

    /// <summary>
    /// Entries in more override the base defaults, so ControllerPort points at _cart.
    /// </summary>
    Phone StartCart() => Start(more: new()
    {
        ["ControllerPort"] = _cart.Port.ToString(),
        ["CLOUD_BASE_URL_OVERRIDE_KEY"] = _cloud.Url,
        ["InternetCheckUrl"] = _cloud.Url,
        ["SmtpHost"] = "127.0.0.1",
        ["SmtpPort"] = _smtp.Configuration.Port.ToString(),
        ["SmtpTls"] = "False",
    });

    /// <summary>
    /// Returns null when the current page's binding context is not a T, which SetLogging's wait
    /// relies on with ?.
    /// </summary>
    T Page<T>() where T : class => _phone.OnUi(() => Shell.Current.CurrentPage.BindingContext as T);

    /// <summary>
    /// Requires a space or the end after the value, so "1" does not match a stored 12.
    /// </summary>
    bool Stored(string id, string value) => Regex.IsMatch(_cart.Execute("show " + id), $" = {value}( |$)");

    void Answer(string answer) => _phone.Run("answer " + answer);

    /// <summary>The controller's config files (restore.parameters is config.parameters), pulled by the app at its file sync.</summary>
    void StartWithConfigFiles(byte[] parameters)
    {
        // Each config file holds its name and 1200, for example "hours 1200".
        foreach (var name in new[] { "hours", "active", "zeroes", "cart" })
            File.WriteAllText(Path.Combine(_files, "config." + name), name + " 1200");
        File.WriteAllBytes(Path.Combine(_files, "config.parameters"), parameters);
        StartCart();
        // restore.cart in the app's master data folder is the sign that the file sync pulled the
        // config files.
        WaitFor(() => File.Exists(Path.Combine(Folder, "files", "Velmezo_SyvoFen", "Master_Data", "0", "restore.cart")), 30);
    }

    [Fact]
    public void Reprogramming_SendsTheFirmwareAndTheControllerReportsItsVersion()
    {
        _cart.Execute("device platform Falcon");
        // A controller reporting this old version makes the app prompt for an update at start.
        _cart.Execute("device version 1.0.0");
        StartCart();
        WaitForScreen("'Controller Update Required'");
        _phone.Run("answer Reprogram");
        WaitForScreen("Picker 'Select Version': 25.2.1.2");
        Tap("Button: Start Reprogram");
        WaitForScreen("Alert 'Reprogrammed title'");
        // The firmware file sent during reprogramming lands in _cart's folder.
        Assert.True(File.Exists(Path.Combine(_files, "p1-velmezo_syvofen_falcon_25.2.1+b00002.hex")));
    }

    [Fact]
    public void Reprogramming_ControllerSilent_MarksTheRunFailed()
    {
        _cart.Execute("device platform Falcon");
        StartCart();
        _phone.Run("open ReprogrammingPage");
        WaitForScreen("Picker 'Select Version': 25.2.1.2");
        // Muted only after the page has its version list, so the controller stops answering
        // mid-run; the 90 s wait leaves time for the failure to be detected.
        _cart.Execute("mute on");
        Tap("Button: Start Reprogram");
        var page = Page<ReprogrammingPageViewModel>();
        WaitFor(() => page.ShowFailed, 90);
        Assert.Equal(ReprogrammingStepState.Fail, page.MasterState);
    }

    [Fact]
    public void SetLogging_AToggleReachesTheController()
    {
        StartCart();
        _phone.Run("open SetLoggingPage");
        // Waiting until the command can execute ensures the page has loaded before its switch is
        // toggled.
        WaitFor(() => Page<SetLoggingPageViewModel>()?.ToggleWeightLoggingCommand.CanExecute(null) == true);
        // The toggled switch is two element numbers after the first switch shown off.
        _phone.Run($"toggle {Element("Switch: off") + 2}");
        WaitFor(() => Stored("WEIGHT_LOGGING", "1"));
    }

    [Fact]
    public void WifiSetup_TheSsidReachesTheController_AShortPasswordIsRefused()
    {
        StartCart();
        _phone.Run("open WifiSetupPage");
        Tap("Button: Set New SSID");
        Answer("FarmCart01");
        Answer("Ok");
        // The show output quotes the SSID.
        WaitFor(() => _cart.Execute("show WifiSSID").Contains("\"FarmCart01\""));
        Tap("Button: Set New Password");
        Answer("abc");
        WaitForScreen("Alert 'Wifi password invalid'");
    }

    [Fact]
    public void RestoreController_PushesTheSavedConfigFilesBack()
    {
        // Starts with a four-byte parameters file; this test only uses the text config files.
        StartWithConfigFiles([1, 0, 0, 0]);
        _phone.Run("open RestoreControllerPage");
        Tap("Button: Save restore data");
        WaitForScreen("Button: Restore controller\n");
        Tap("Button: Restore controller");
        WaitFor(() => File.Exists(Path.Combine(_files, "restore.hours")), 30);
        // The pushed restore.hours carries the pulled config.hours content unchanged.
        Assert.Equal("hours 1200", File.ReadAllText(Path.Combine(_files, "restore.hours")));
    }

    [Fact]
    public void ParameterReading_ShowsTheControllerValue()
    {
        StartCart();
        // Set after start; the raw 12345678 shows as 12345678 / 1000 = 12345.678.
        _cart.Execute("set MERLIN_WEIGHT@0 12345678");
        _phone.Run("open //DiagnosticsPage/ParameterReadingDiagnosticsPage");
        WaitForScreen("Entry '': 12345.678");
    }

    [Fact]
    public void SendDiagnostics_TheEmailArrives()
    {
        _cart.Execute("set CART_SERIAL_NUMBER TV-0042");
        StartCart();
        // The controller's serial, NUL-padded as it comes, reads as it is and is accepted without a prompt.
        var cart = _phone.Services.GetRequiredService<TormeVan.Parameters.Cart.ICartParameter>();
        WaitFor(() => cart.CartSerialNumber == "TV-0042", 30);
        _phone.Run("open //DiagnosticsPage/SendDiagnosticsPage");
        // Checked before any tap: a serial that reads back intact produces no not-set prompt.
        Assert.DoesNotContain(_phone.Dialogs, d => d.Title == "Cart serial not set title");
        Tap("Button: Email");
        Answer("Ok");
        WaitForScreen("Prompt 'Send diagnostics describe issue label'");
        Answer("Scale reads high after unloading");
        // The SMTP server must receive exactly one message within 30 s.
        WaitFor(() => _smtp.ReceivedEmailCount == 1, 30);
        Assert.Contains("Scale reads high after unloading", _smtp.ReceivedEmail[0].Data);
    }

    [Fact]
    public void Cloud_RegisterLogInAndSync_TheFieldComesBackOnRestore_AWrongPasswordIsRefused()
    {
        StartCart();
        _phone.Run("open //CloudSync/CloudRegistrationPage");
        _phone.Run($"type {Element("Entry 'Full Name'")} Anna Field");
        _phone.Run($"type {Element("Entry 'Email Address'")} anna@farm.test");
        _phone.Run($"type {Element("Entry 'Password'")} wheat-2026");
        _phone.Run($"type {Element("Entry 'Confirm Password'")} wheat-2026");
        Tap("Button: Register");
        WaitFor(() => Location() == "//CloudSync");
        WaitForScreen("Log into your Connect Account");
        _phone.Run($"type {Element("Entry 'Email Address'")} anna@farm.test");
        _phone.Run($"type {Element("Entry 'Password'")} barley");
        Tap("Button: Login");
        // The wrong password is refused with a toast, and the form stays open for a retry.
        WaitForScreen("Toast: Cloud login unauthorized");
        _phone.Run($"type {Element("Entry 'Password'")} wheat-2026");
        Tap("Button: Login");
        // The sync after the login ends with the cloud's status; the cloud gives back nothing new, so nothing is queued.
        WaitFor(() => _phone.OnUi(() => Page<CloudSyncPageViewModel>().LastSync) != "Never", 30);
        Assert.DoesNotContain(_phone.Dialogs, d => d.Title == "Changes will be queued");
        // The bearer token saved by the login is read back so the test can call the cloud
        // directly.
        var token = _phone.OnUi(() => Page<CloudSyncPageViewModel>().VelmezoSavedProperties.CloudBearerToken);
        using var http = new HttpClient { DefaultRequestHeaders = { { "Authorization", "Bearer " + token } } };
        // The restore endpoint, called with that token, must return the default field the sync
        // uploaded.
        Assert.Contains("\"Default Field\"", http.GetStringAsync(_cloud.Url + TormeVan.Cloud.Services.SyvofenCloudRestService.RestoreEndpoint).Result);
    }

    [Fact]
    public void RestoreParameters_WritesTheChosenParametersToTheController()
    {
        // 1001 to 1009, then zeros up to 1028, a UInt8 (Manual Unload Control) of 5
        StartWithConfigFiles([.. new uint[] { 1, 0, 100, 200, 300, 400, 3000, 12, 52 }.Concat(new uint[18]).Append(5u).SelectMany(BitConverter.GetBytes)]);
        _phone.Run("open //CloudSync/RestoreParameterPage");
        var page = Page<RestoreParameterPageViewModel>();
        // The rows come from the restore.parameters file pulled at the file sync.
        Assert.True(page.Parameters.Count > 0, "no restore.parameters pulled from the controller");
        var list = Element("List: 23 rows");
        // Row 7 holds parameter 1009, written with its saved value 52.
        _phone.Run($"pick {list} 7");
        Tap("Button: Set value");
        WaitFor(() => Stored("1009", "52"));
        // A second row picked on the same visit is sent too.
        _phone.Run($"pick {list} 6");
        Tap("Button: Set value");
        WaitFor(() => Stored("1008", "12"));
        // A one-byte parameter arrives as its value.
        _phone.Run($"pick {list} 23");
        Tap("Button: Set value");
        // Row 23 is parameter 1028, whose single byte is stored as 5.
        WaitFor(() => Stored("1028", "5"));
        // Shown again (back from a page opened over it), the page lists each parameter once.
        _phone.Run("open CloudRegistrationPage");
        _phone.Run("back");
        // Element asserts the list again has exactly 23 rows, so no parameter was added twice.
        Element("List: 23 rows");
    }

    [Fact]
    public void About_TheManualAndALicenceOpenInTheBrowser()
    {
        StartCart();
        _phone.Run("open UpdateAndManualPage");
        // Tapping the manual button makes the host report the browser opening the manual's
        // address.
        Assert.Contains("[browser] opened https://cloud.example/latest-manual", _phone.Run($"tap {Element("Button: Get Manual")}"));
        _phone.Run("open //About/AttributionsPage");
        // The licence row's element number is two past the first Grid tap area.
        Assert.Contains("[browser] opened https://github.com/JamesNK/Newtonsoft.Json", _phone.Run($"tap {Element("Tap area (Grid)") + 2}"));
    }
}
