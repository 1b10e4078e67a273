/*
 * Coordinates shell-level behaviour. A busy flag is raised when shell navigation starts and
 * lowered when it finishes, and faults are re-evaluated at both points. A guard asks the user to
 * confirm before leaving a calibration page. Navigating and Navigated are plain public methods, so
 * the shell's navigation events must be routed to them for the flag or the guard to take effect.
 * Confirming turns calibration mode off through the error parameter, undoing what the calibration
 * page switched on.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;
using Velmezo.SD7.Parameters.ErrorParameters;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Common.Logging;
using Common.Tools;

namespace Velmezo.SD7.App.Maui;

public partial class AppShellViewModel : ObservableObject
{
    private readonly IParsingEngine _parsingEngine;
    private readonly ISendingEngine _sendingEngine;
    private readonly ILog _logger;
    private readonly IUserDialogs _userDialogs;
    private readonly IErrorParameter _errorParameter;
    public IVersionTracking VersionTracking { get; }

    public AppShellViewModel(IVelmezoSavedProperties velmezoSavedProperties,
                             ILogProvider logProvider,
                             IFaultCollectionProvider faultCollectionProvider,
                             IParsingEngine parsingEngine,
                             ISendingEngine sendingEngine,
                             IUserDialogs userDialogs,
                             IErrorParameter errorParameter,
                             IVersionTracking versionTracking)
    {
        _logger = logProvider.GetLogger<AppShellViewModel>();
        SavedProperties = velmezoSavedProperties;
        this.FaultCollectionProvider = faultCollectionProvider;
        _parsingEngine = parsingEngine;
        _sendingEngine = sendingEngine;
        _userDialogs = userDialogs;
        _errorParameter = errorParameter;
        this.VersionTracking = versionTracking;
    }

    [ObservableProperty] private bool _isBusy = false;

    public IVelmezoSavedProperties SavedProperties { get; }
    public IFaultCollectionProvider FaultCollectionProvider { get; }

    /// <summary>
    /// Converts 64% of the main display's pixel width into device-independent units; for example
    /// 1080 px at density 2.625 gives 1080 × 0.64 / 2.625 ≈ 263.3.
    /// </summary>
    public double FaultDisplayWidth => 
        DeviceDisplay.Current.MainDisplayInfo.Width * 0.64 / DeviceDisplay.Current.MainDisplayInfo.Density;

    [RelayCommand]
    private async Task GoToDashboard()
    {
        await Shell.Current.GoToAsync("//DashboardPage");
    }

    [RelayCommand]
    private void Loaded()
    {
        DeviceDisplay.Current.KeepScreenOn = true;
        // The width is computed on every read with no backing field, so bindings only pick up a
        // new value when a change notification like this one is raised by hand.
        OnPropertyChanged(nameof(FaultDisplayWidth));
    }

    public async Task Navigating(ShellNavigatingEventArgs args)
    {
        this.IsBusy = true;
        FaultCollectionProvider.EvaluateFaults();
        // A target containing "Nowhere" is never reached: the request is cancelled and the shell
        // is sent back to its current location.
        if (args.Target.Location.OriginalString.Contains("Nowhere"))
        {
            args.Cancel();
            await Shell.Current.GoToAsync(args.Current.Location.OriginalString);
            return;
        }

        // The prompt applies only when leaving one of the three calibration pages for a target
        // without "Calibration" in its location, so moving between calibration pages never asks.
        if (!args.Target.Location.OriginalString.Contains("Calibration"))
        {
            List<string> calibratePageUrls = new()
            {
                "//TineCalibrationPage",
                "//PitchCalibrationPage",
                "//WheelCalibrationPage",
            };

            if(calibratePageUrls.Contains(args.Current.Location.OriginalString))
            {
                // The deferral holds the shell's navigation open while the dialog is awaited, so a
                // Cancel issued after the await still takes effect; Complete runs after either
                // answer.
                var deferral = args.GetDeferral();
                if (await _userDialogs.ConfirmAsync(new ConfirmConfig()
                    {
                        CancelText = "No",
                        OkText = "Yes",
                        Title = "Complete Calibration?",
                        Message = "Please confirm that Calibration is complete. Clicking Yes will enable Auto Controls. Please Confirm that it is safe to enable auto Controls ",
                    }))
                {
                    _logger.Info("User Confirmed to Enable Auto controls");
                    _errorParameter.SetCalibrationMode(false);
                }
                else
                {
                    _logger.Warn("User didn't confirm safe for auto controls. Staying on Calibration Page");
                    args.Cancel();
                }
                deferral.Complete();
            }
        }
    }

    public void Navigated(ShellNavigatedEventArgs args)
    {
        FaultCollectionProvider.EvaluateFaults();
        this.IsBusy = false;
    }
}
