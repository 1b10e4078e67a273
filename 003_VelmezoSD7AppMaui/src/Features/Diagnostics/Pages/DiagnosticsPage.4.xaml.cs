using Velmezo.SD7.App.Maui.Features.Diagnostics.ViewModels;
using Velmezo.SD7.App.Maui.Features.Main.ViewModels;
using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;

public partial class DiagnosticsPage : BasePage
{
    public DiagnosticsPage()
    {
        InitializeComponent();
        ApplyCodeBindings();
        // This instance is independent of any main page state, so values shown here are not shared
        // with other screens.
        BindingContext = new DiagnosticsPageViewModel();
    }

    public DiagnosticsPage(MainPageViewModel pageViewModel)
    {
        InitializeComponent();
        ApplyCodeBindings();
        // A null main view model, or one without a diagnostics view model, falls back to a fresh
        // instance, so the bindings always have a context.
        BindingContext = pageViewModel?.DiagnosticsPageViewModel ?? new DiagnosticsPageViewModel();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Only a DiagnosticsPageViewModel context gets this refresh; any other binding context
        // leaves the list untouched.
        if (BindingContext is DiagnosticsPageViewModel viewModel)
        {
            // Subscribe to changes in the collection
            viewModel.WarnMessageCollection.CollectionChanged += (s, e) =>
            {
                // Setting null and then reassigning makes the list reload from the collection
                // after every add, remove or reset.
                lsMessages.ItemsSource = null; // Ensure no duplicate bindings
                lsMessages.ItemsSource = viewModel.WarnMessageCollection; // Re-bind the collection
            };
        }
    }

    private View BuildTineAndPitchSection()
    {
        // Each path is resolved against the page's BindingContext, so the dotted names must match
        // properties on the diagnostics view model.
        return new VerticalStackLayout
        {
            Children =
            {
                // Tine output tuning
                CreateValueEntry("RestrictedParameter.TineOutputKpValue"),
                CreateValueEntry("RestrictedParameter.TineOutputKiValue"),
                CreateValueEntry("RestrictedParameter.TineOutputKdValue"),
                CreateValueEntry("RestrictedParameter.TinePhaseTimeValue"),
                CreateValueEntry("ManualControlParameter.TineManualSpeedValue"),
                CreateToggle("ErrorParameter.TineDisableAutoControlValue"),
                CreateValueLabel("TineCommandDisplay"),
                CreateValueLabel("DiagnosticParameter.TineOutputActualDutyCycleValue"),

                // Pitch sensor
                CreateIndicator("ErrorParameter.PitchSensorErrorValue"),
                CreateValueLabel("CalibrationParameter.PitchSensorVoltageValue"),
                CreateValueLabel("CalibrationParameter.PitchSensorAbsoluteAngleValue"),
                CreateValueLabel("DiagnosticParameter.PitchTargetAngleValue"),
                CreateValueLabel("MainParameter.PitchValue"),
                CreateValueLabel("DiagnosticParameter.PitchSensorTimerValue"),
                CreateToggle("CalibrationParameter.PitchReverseSensorValue"),

                // Pitch limits
                CreateValueEntry("CalibrationParameter.PitchMinAngleValue"),
                CreateValueEntry("CalibrationParameter.PitchMaxAngleValue"),
                CreateValueEntry("CalibrationParameter.PitchTransportAngleValue"),
                CreateValueEntry("RestrictedParameter.PitchTimeoutValue"),
                CreateValueEntry("RestrictedParameter.PitchAngleDeltaToleranceValue"),

                // Pitch output state
                CreateIndicator("ManualControlParameter.PitchPidTargetReachedValue"),
                CreateValueLabel("ErrorParameter.PitchIncreaseOutputErrorStateValue"),
                CreateValueLabel("ErrorParameter.PitchDecreaseOutputErrorStateValue"),
                CreateIndicator("ErrorParameter.PitchTimeoutValue"),

                // Pitch output tuning
                CreateValueEntry("RestrictedParameter.PitchMinOutputCurrentValue"),
                CreateValueEntry("RestrictedParameter.PitchMinDutyCycleValue"),
                CreateValueEntry("RestrictedParameter.PitchMaxDutyCycleValue"),
                CreateValueEntry("RestrictedParameter.PitchOutputKpValue"),
                CreateValueEntry("RestrictedParameter.PitchOutputKiValue"),
            }
        };
    }

    private static Entry CreateValueEntry(string path)
    {
        var entry = new Entry();
        // TwoWay lets the technician's edit write back to the bound parameter, with the text
        // converted by the binding.
        entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
        return entry;
    }

    private static Label CreateValueLabel(string path)
    {
        var label = new Label();
        // OneWay because these are live readings that the user only views.
        label.SetBinding(Label.TextProperty, path, BindingMode.OneWay);
        return label;
    }

    private static Switch CreateToggle(string path)
    {
        var toggle = new Switch();
        // TwoWay so flipping the switch updates the bound flag as well as reflecting it.
        toggle.SetBinding(Switch.IsToggledProperty, path, BindingMode.TwoWay);
        return toggle;
    }

    private static CheckBox CreateIndicator(string path)
    {
        // Disabled so the box only shows the bound state and cannot be ticked by the user.
        var indicator = new CheckBox { IsEnabled = false };
        indicator.SetBinding(CheckBox.IsCheckedProperty, path, BindingMode.OneWay);
        return indicator;
    }
}
