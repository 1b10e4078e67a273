using System.Text.Json;
using System.Text.RegularExpressions;
using ControllerStandIn;
using PhoneOs;
using RenviRio.Communication;
using TormeVan.Core.DataModels.Faults;
using TormeVan.Maui;

namespace TormeVan.App.Tests;

/// <summary>The host runs one phone per process, so the app's tests run one after another.</summary>
[CollectionDefinition("phone", DisableParallelization = true)]
public class PhoneCollection
{
}

/// <summary>The TormeVan app started as the phone does, against the controller stand-in with its TormeVan start values.</summary>
[Collection("phone")]
public sealed class AppTests : IDisposable
{
    private readonly ControllerServer _controller;
    private Phone _phone;

    public AppTests()
    {
        _controller = new ControllerServer(0);
        _controller.Start();
        foreach (var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "tormevan-values.txt")))
            if (line.Length > 0 && !line.StartsWith('#'))
                _controller.Execute(line);
    }

    public void Dispose()
    {
        (_phone?.Services.GetService<IBaseDeviceConnectionManager>() as IDisposable)?.Dispose();
        _phone?.Dispose();
        _controller.Stop();
    }

    [Fact]
    public void Terms_HideTheMainFlyoutItemsUntilAccepted()
    {
        Start(acceptedTerms: false);
        Assert.DoesNotContain("Home", _phone.Run("flyout"));
        _phone.Run("open TermsAndConditionsPage");
        var terms = Element("Switch: off");
        _phone.Run($"toggle {terms}");
        Tap("Tap area (Image)");
        WaitFor(() => Location() == "//DashboardPage");
        Assert.Contains("Home", _phone.Run("flyout"));
    }

    [Fact]
    public void Dashboard_ShowsTypedWeightInChosenUnit_AndZeroReachesController()
    {
        Start();
        _controller.Execute("set MERLIN_WEIGHT@0 12345678");
        WaitForScreen("Label: 12,345.678 kg");
        Tap("Button: Units");
        WaitForScreen("Label: 27,218 lbs");
        Tap("Button: Zero");
        WaitFor(() => Regex.IsMatch(_controller.Execute("show MERLIN_CALIBRATE_ZERO"), " = 1( |$)"));
    }

    [Fact]
    public void Faults_ControllerFaultAppearsInFaultsControl()
    {
        var faults = Start().Services.GetRequiredService<IFaultCollectionProvider>();
        WaitFor(() => faults.ActiveFaults.OfType<FaultLoadCellMalfunction>().Any());
        WaitForScreen("Fault load cell malfunction header");
    }

    private Phone Start(bool acceptedTerms = true)
    {
        var folder = Directory.CreateTempSubdirectory("tormevan-app-").FullName;
        var preferences = new Dictionary<string, string>
        {
            ["ControllerAddress"] = "127.0.0.1",
            ["ControllerPort"] = _controller.Port.ToString(),
            ["TERMS_AND_CONDITIONS_KEY"] = acceptedTerms.ToString(),
        };
        File.WriteAllText(Path.Combine(folder, "shared_prefs.json"), JsonSerializer.Serialize(new Dictionary<string, object> { [""] = preferences }));
        _phone = PhoneHost.Start(MauiProgram.CreateMauiApp, folder);
        _phone.Show();
        return _phone;
    }

    private string Location() => _phone.OnUi(() => Shell.Current.CurrentState.Location.OriginalString);

    /// <summary>The number the host gives the first element shown as this text.</summary>
    private int Element(string text)
    {
        var screen = _phone.Show();
        var match = Regex.Match(screen, $@"^\s*\[(\d+)\] {Regex.Escape(text)}", RegexOptions.Multiline);
        Assert.True(match.Success, $"no {text} on the screen:\n{screen}");
        return int.Parse(match.Groups[1].Value);
    }

    private void Tap(string text) => _phone.Run($"tap {Element(text)}");

    /// <summary>Waits until the screen shows an element ending in this text.</summary>
    private void WaitForScreen(string text)
    {
        var end = DateTime.UtcNow.AddSeconds(30);
        for (var screen = _phone.Show(); !screen.Contains(text); screen = _phone.Show())
        {
            Assert.True(DateTime.UtcNow < end, $"no {text} on the screen:\n{screen}");
            Thread.Sleep(100);
        }
    }

    private void WaitFor(Func<bool> condition, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!_phone.OnUi(condition))
        {
            Assert.True(DateTime.UtcNow < end, "timed out:\n" + _phone.Show());
            Thread.Sleep(100);
        }
    }
}
