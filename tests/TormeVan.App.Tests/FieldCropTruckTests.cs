using System.Text.RegularExpressions;
using ControllerStandIn;
using TormeVan.Common.Enums;
using TormeVan.Core.ModeManager;
using TormeVan.Maui.Features.FieldOperations.Pages;
using TormeVan.Maui.Features.TruckOperations.Models;

namespace TormeVan.App.Tests;

/// <summary>Fields, farms and clients; crops; trucks and compartments; the offline cart.</summary>
[Collection("phone")]
public sealed class FieldCropTruckTests : AppTestBase, IDisposable
{
    /// <summary>A controller with a file system, which the farm info reaches after the pending operations run.</summary>
    private readonly ControllerServer _controller;
    private readonly string _files = Directory.CreateTempSubdirectory("tormevan-files-").FullName;

    public FieldCropTruckTests()
    {
        _controller = new ControllerServer(0, _files);
        _controller.Start();
        foreach (var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "tormevan-values.txt")))
            if (line.Length > 0 && !line.StartsWith('#'))
                _controller.Execute(line);
    }

    public new void Dispose()
    {
        base.Dispose();
        _controller.Stop();
    }

    /// <summary>Starts the app against the controller with files and waits until it is master.</summary>
    private void StartAsMaster()
    {
        Start(more: new() { ["ControllerPort"] = _controller.Port.ToString() });
        var mode = _phone.Services.GetRequiredService<IOperationModeManager>();
        WaitFor(() => mode.IsConnectedAsMaster, 30);
    }

    /// <summary>Pushes a route with the attributes the app's NavigateAsync hands it.</summary>
    private void Open(string route, object attributes)
    {
        var task = _phone.OnUi(() => Shell.Current.GoToAsync(route, new Dictionary<string, object> { ["__DATA__"] = attributes }));
        task.Wait(TimeSpan.FromSeconds(10));
        WaitFor(() => Location().EndsWith(route));
        _phone.Show();
    }

    private void Do(string command) => Console.WriteLine(_phone.Run(command));

    /// <summary>Types a name into the prompt that a form's property button opens.</summary>
    private void Enter(string property, string text)
    {
        Tap("Button: " + property);
        _phone.Run("answer " + text);
    }

    /// <summary>Runs what is queued: the first time from the pending operations page, as the app's prompt after a
    /// save leads there; once permitted, the app runs the operations itself.</summary>
    private void Execute()
    {
        var pending = _phone.Services.GetRequiredService<TormeVan.Core.PendingOperationManagement.IPendingOperationManager>();
        if (!pending.HasExecutePermission)
        {
            WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("View Pending Operations")));
            _phone.Run("answer View Pending Operations");
            Tap("Button: Execute");
        }
        WaitFor(() => !pending.HasUnexecutedOperations, 30);
    }

    /// <summary>Taps the list row shown as this text.</summary>
    private void TapRow(string text)
    {
        var screen = _phone.Show();
        var row = Regex.Match(screen, $@"^\s+\d+\.\d+ {Regex.Escape(text)}\b.*\n\s+\[(\d+)\] Tap area", RegexOptions.Multiline);
        Assert.True(row.Success, $"no row {text}:\n{screen}");
        _phone.Run("tap " + row.Groups[1].Value);
    }

    private string ControllerFarmInfo() => File.ReadAllText(Path.Combine(_files, "farmInfo.bin"));

    private SelectFieldPageViewModel OpenFields()
    {
        Open("SelectFieldPage", new SelectFieldPageViewModelAttributes(PageDataType.Current, true));
        Tap("Button: Clients");
        return _phone.OnUi(() => (SelectFieldPageViewModel)Shell.Current.CurrentPage.BindingContext);
    }

    [Fact]
    public void Field_AddClientFarmAndField_ReachTheControllerFiles()
    {
        StartAsMaster();
        var fields = OpenFields();
        _phone.OnUi(() => fields.AddCommand.ExecuteAsync(null));
        _phone.Run("answer Ok");
        Enter("Property name", "North Acres");
        Tap("Button: Save");
        Execute();
        WaitFor(() => ControllerFarmInfo().Contains("North Acres"));

        fields = OpenFields();
        WaitForScreen("North Acres");
        TapRow("North Acres");
        _phone.OnUi(() => fields.AddCommand.ExecuteAsync(null));
        Enter("Property name", "Home Farm");
        Tap("Button: Save");
        Execute();
        WaitFor(() => ControllerFarmInfo().Contains("Home Farm"));

        fields = OpenFields();
        TapRow("North Acres");
        TapRow("Home Farm");
        _phone.OnUi(() => fields.AddCommand.ExecuteAsync(null));
        Enter("Property name", "River Field");
        Enter("Property area", "120.5");
        Do("show");
        Tap("Button: Save");
        Execute();
        WaitFor(() => ControllerFarmInfo().Contains("River Field"));
        fields = OpenFields();
        TapRow("North Acres");
        TapRow("Home Farm");
        Do("show");
    }
}
