using System.Text.Json;
using ControllerStandIn;
using PhoneOs;
using RenviRio.Communication;
using Velmezo.SD7.App.Maui;
using Velmezo.SD7.App.Maui.Features.About.Pages;
using Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;
using Velmezo.SD7.App.Maui.Features.Dashboard.Pages;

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
    private readonly ControllerServer _controller = new(0);
    private Phone _phone;

    public AppTests()
    {
        _controller.Start();
        _controller.Execute("device part 80000002");
        _controller.Execute("device version 1.0.0");
    }

    public void Dispose()
    {
        (_phone?.Services.GetService<IBaseDeviceConnectionManager>() as IDisposable)?.Dispose();
        _phone?.Dispose();
        _controller.Stop();
    }

    [Fact]
    public void Start_OpensShellOnDashboard()
    {
        Start();

        Assert.Equal("//DashboardPage", Location());
        Assert.IsType<DashboardPage>(_phone.OnUi(() => Shell.Current.CurrentPage));
    }

    [Fact]
    public void Start_WithoutAcceptedTerms_ShowsTermsUntilAccepted()
    {
        Start(acceptedTerms: false);
        Assert.Equal("//TermsAndConditionsPage", Location());

        _phone.OnUi(() => _phone.Services.GetRequiredService<TermsAndConditionsPageViewModel>().AcceptTermsAndConditionsCommand.ExecuteAsync(null));

        WaitFor(() => Location() == "//DashboardPage");
    }

    [Fact]
    public void Dashboard_ShowsValueTypedIntoController()
    {
        var vm = Start().Services.GetRequiredService<DashboardPageViewModel>();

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
        _controller.Execute("device part 12345");
        var faults = Start().Services.GetRequiredService<IFaultCollectionProvider>();

        WaitFor(() => faults.ActiveFaults.OfType<ControllerProgrammedWithDifferentVelmezoProductFault>().Any());
        Assert.Contains(_phone.Dialogs, d => d.Message == "Wrong controller connected");
    }

    /// <summary>
    /// The host's preferences file points the app at the stand-in (the app reads the address while
    /// it is built) and says whether the terms were accepted.
    /// </summary>
    private Phone Start(bool acceptedTerms = true)
    {
        var folder = Directory.CreateTempSubdirectory("sd7-app-").FullName;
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

    private void WaitFor(Func<bool> condition)
    {
        var end = DateTime.UtcNow.AddSeconds(15);
        while (!_phone.OnUi(condition))
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Thread.Sleep(100);
        }
    }
}
