using System.Text.Json;
using System.Text.RegularExpressions;
using ControllerStandIn;
using PhoneOs;
using RenviRio.Communication;
using TormeVan.Maui;

namespace TormeVan.App.Tests;

/// <summary>The host runs one phone per process, so the app's tests run one after another.</summary>
[CollectionDefinition("phone", DisableParallelization = true)]
public class PhoneCollection
{
}

/// <summary>The TormeVan app started as the phone does, against the controller stand-in with its TormeVan start values.</summary>
public abstract class AppTestBase : IDisposable
{
    protected readonly ControllerServer Controller;
    /// <summary>The controller stand-in's file system (the files the app pulls and pushes).</summary>
    protected readonly string ControllerFiles = Directory.CreateTempSubdirectory("tormevan-controller-").FullName;
    protected Phone _phone;

    protected AppTestBase()
    {
        Controller = new ControllerServer(0, ControllerFiles);
        Controller.Start();
        foreach (var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "tormevan-values.txt")))
            if (line.Length > 0 && !line.StartsWith('#'))
                Controller.Execute(line);
    }

    /// <summary>The process outlives the phone, so the app's polling stops with it (a killed app's would).</summary>
    public void Dispose()
    {
        if (_phone?.Services.GetService<TormeVan.Core.Communication.ISendingEngine>() is { } engine)
            engine.Polling = false;
        (_phone?.Services.GetService<IBaseDeviceConnectionManager>() as IDisposable)?.Dispose();
        _phone?.Dispose();
        Controller.Stop();
    }

    /// <summary>The phone's data folder (preferences, the app's files).</summary>
    protected string Folder;

    /// <summary>Starts the app with the controller's address, the terms and any other preferences given.</summary>
    protected Phone Start(bool acceptedTerms = true, Dictionary<string, string> more = null)
    {
        var folder = Folder = Directory.CreateTempSubdirectory("tormevan-app-").FullName;
        var preferences = new Dictionary<string, string>
        {
            ["ControllerAddress"] = "127.0.0.1",
            ["ControllerPort"] = Controller.Port.ToString(),
            ["TERMS_AND_CONDITIONS_KEY"] = acceptedTerms.ToString(),
        };
        foreach (var (key, value) in more ?? [])
            preferences[key] = value;
        File.WriteAllText(Path.Combine(folder, "shared_prefs.json"), JsonSerializer.Serialize(new Dictionary<string, object> { [""] = preferences }));
        _phone = PhoneHost.Start(MauiProgram.CreateMauiApp, folder);
        _phone.Show();
        return _phone;
    }

    /// <summary>Waits until the app is the controller's master and its first file sync is over (the syncer holds).</summary>
    protected void WaitForMaster()
    {
        var mode = _phone.Services.GetRequiredService<TormeVan.Core.ModeManager.IOperationModeManager>();
        var syncer = _phone.Services.GetRequiredService<TormeVan.Core.Master.IMasterDataSyncer>();
        WaitFor(() => mode.IsConnectedAsMaster && syncer.CurrentState == TormeVan.Core.Master.MasterDataState.Hold, 30);
    }

    /// <summary>Starts the app against the controller with files and waits until it is master.</summary>
    protected void StartAsMaster(Dictionary<string, string> more = null)
    {
        Start(more: more);
        WaitForMaster();
    }

    /// <summary>Pushes a route with the attributes the app's NavigateAsync hands it.</summary>
    protected void Open(string route, object attributes)
    {
        _phone.OnUi(() => Shell.Current.GoToAsync(route, new Dictionary<string, object> { ["__DATA__"] = attributes })).Wait(10000);
        WaitFor(() => Location().EndsWith(route));
    }

    /// <summary>A file of the controller stand-in's, as text.</summary>
    protected string ControllerFile(string name) => File.ReadAllText(Path.Combine(ControllerFiles, name));

    protected string Location() => _phone.OnUi(() => Shell.Current.CurrentState.Location.OriginalString);

    /// <summary>The number the host gives the first element shown as this text.</summary>
    protected int Element(string text)
    {
        var screen = _phone.Show();
        var match = Regex.Match(screen, $@"^\s*\[(\d+)\] {Regex.Escape(text)}", RegexOptions.Multiline);
        Assert.True(match.Success, $"no {text} on the screen:\n{screen}");
        return int.Parse(match.Groups[1].Value);
    }

    protected void Tap(string text) => _phone.Run($"tap {Element(text)}");

    /// <summary>Waits until the screen shows an element ending in this text.</summary>
    protected void WaitForScreen(string text)
    {
        var end = DateTime.UtcNow.AddSeconds(30);
        for (var screen = _phone.Show(); !screen.Contains(text); screen = _phone.Show())
        {
            Assert.True(DateTime.UtcNow < end, $"no {text} on the screen:\n{screen}");
            Thread.Sleep(100);
        }
    }

    protected void WaitFor(Func<bool> condition, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!_phone.OnUi(condition))
        {
            Assert.True(DateTime.UtcNow < end, "timed out:\n" + _phone.Show());
            Thread.Sleep(100);
        }
    }
}
