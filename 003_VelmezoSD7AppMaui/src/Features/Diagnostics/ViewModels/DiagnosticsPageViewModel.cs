/*
 * Exposes the parameter groups to the diagnostics page, turns four command values into display
 * strings, and collects calibration warnings. Property changes on the main and manual control
 * groups are re-raised as changes of the derived strings, so bindings to those strings refresh.
 * Appearing and disappearing switch polling of four groups together. Polling of the main, error,
 * file and user preset groups is not touched here.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.DiagnosticsParameter;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.FileParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.ViewModels;

/// <summary>
/// The parameter readings page: every parameter group, the commands the controller is running as
/// text, and the calibration warnings the controller's values raise. While the page shows, the
/// groups that only this page reads are polled.
/// </summary>
public partial class DiagnosticsPageViewModel : NavigationAwareBaseViewModel
{
    public DiagnosticsPageViewModel(IAppNavigator appNavigator, IMainParameter mainParameter, IDiagnosticParameter diagnosticParameter,
        IRestrictedParameter restrictedParameter, IErrorParameter errorParameter, IFileParameter fileParameter,
        IUserPresetParameter userPresetParameter, IManualControlParameter manualControlParameter, ICalibrationParameter calibrationParameter)
        : base(appNavigator)
    {
        MainParameter = mainParameter;
        DiagnosticParameter = diagnosticParameter;
        RestrictedParameter = restrictedParameter;
        ErrorParameter = errorParameter;
        FileParameter = fileParameter;
        UserPresetParameter = userPresetParameter;
        ManualControlParameter = manualControlParameter;
        CalibrationParameter = calibrationParameter;
        // Any change on the main group re-announces TineCommandDisplay, because the handler does
        // not filter by property name.
        MainParameter.PropertyChanged += (_, _) => OnPropertyChanged(nameof(TineCommandDisplay));
        // All three manual command strings are re-announced on every manual control change, since
        // they all read from this group.
        ManualControlParameter.PropertyChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(DownPressureCommandDisplay));
            OnPropertyChanged(nameof(RightWheelCommandDisplay));
            OnPropertyChanged(nameof(LatchCommandDisplay));
        };
        // The add runs on the main thread because the collection is bound to the UI. This class
        // only adds warnings and never removes them.
        CalibrationParameter.CalibrationValidationError += (_, message) =>
            MainThread.BeginInvokeOnMainThread(() => WarnMessageCollection.Add(message));
    }

    /// <summary>
    /// For a page made without the services' help: takes the parameter groups from the running app.
    /// </summary>
    public DiagnosticsPageViewModel() : this(IPlatformApplication.Current.Services)
    {
    }

    /// <summary>
    /// Each dependency is resolved with GetRequiredService, so a missing registration throws here
    /// instead of producing a half-built view model.
    /// </summary>
    private DiagnosticsPageViewModel(IServiceProvider services)
        : this(services.GetRequiredService<IAppNavigator>(), services.GetRequiredService<IMainParameter>(), services.GetRequiredService<IDiagnosticParameter>(),
            services.GetRequiredService<IRestrictedParameter>(), services.GetRequiredService<IErrorParameter>(), services.GetRequiredService<IFileParameter>(),
            services.GetRequiredService<IUserPresetParameter>(), services.GetRequiredService<IManualControlParameter>(), services.GetRequiredService<ICalibrationParameter>())
    {
    }

    public IMainParameter MainParameter { get; }
    public IDiagnosticParameter DiagnosticParameter { get; }
    public IRestrictedParameter RestrictedParameter { get; }
    public IErrorParameter ErrorParameter { get; }
    public IFileParameter FileParameter { get; }
    public IUserPresetParameter UserPresetParameter { get; }
    public IManualControlParameter ManualControlParameter { get; }
    public ICalibrationParameter CalibrationParameter { get; }

    public ObservableCollection<string> WarnMessageCollection { get; } = new();

    /// <summary>
    /// Each display string is re-read from its group on every access; the PropertyChanged
    /// forwarding in the constructor is what tells bindings to read again.
    /// </summary>
    public string DownPressureCommandDisplay => ManualControlParameter.DownPressureOutputCommandValue.ToString();
    public string TineCommandDisplay => MainParameter.TineOutputCommandValue.ToString();
    public string RightWheelCommandDisplay => ManualControlParameter.RightWheelOutputCommandValue.ToString();
    public string LatchCommandDisplay => ManualControlParameter.LatchOutputCommandValue.ToString();

    [RelayCommand]
    private void Timer()
    {
        // Writing true to ResetTimersValue is the whole action; the command takes no parameter and
        // has no CanExecute guard.
        MainParameter.ResetTimersValue = true;
    }

    public override Task OnAppearingAsync()
    {
        SetRequestUpdate(true);
        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        SetRequestUpdate(false);
        return base.OnDisappearingAsync();
    }

    /// <summary>
    /// Called with true on appearing and false on disappearing, so these four groups are polled
    /// only while the page is showing.
    /// </summary>
    private void SetRequestUpdate(bool update)
    {
        DiagnosticParameter.RequestUpdate = update;
        RestrictedParameter.RequestUpdate = update;
        CalibrationParameter.RequestUpdate = update;
        ManualControlParameter.RequestUpdate = update;
    }
}
