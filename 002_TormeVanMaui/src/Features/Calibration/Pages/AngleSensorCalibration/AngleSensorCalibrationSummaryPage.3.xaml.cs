using System;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class AngleSensorCalibrationSummaryPage :
    Utils.Mvvm.BasePage
{
    /// <summary>
    /// Key looked up by FindStaticResource; it must exist in this page's resources or the
    /// application's, or building the template throws.
    /// </summary>
    private const string PrimaryTextResourceKey = "PrimaryText";

    /// <summary>
    /// Builds the summary card for one sensor. Bindings carry no Source, so they resolve against
    /// the BindingContext the card receives, expected to be a BaseAngleSensor.
    /// </summary>
    private object LoadSensorSummaryTemplate()
    {
        var grid = new Grid
        {
            RowSpacing = 2.0,
            Padding = new Thickness(8.0),
        };
        // The card background follows the sensor's calibration colour, so label colours below must
        // stay readable against every CalibratedColor value.
        grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(BaseAngleSensor.CalibratedColor)));
        // Seven equal rows, one per card line: header, orientation, voltage, absolute angle,
        // position, min, max. Adding a line needs a new row here as well as its SetRow index.
        grid.RowDefinitions = new RowDefinitionCollection(
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Star));

        var sensorTypeLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 22.0,
            FontAttributes = FontAttributes.Bold,
        };
        // The type label and the status label share row 0 and no column is set; they sit side by
        // side only through Start and End alignment, so long texts can overlap.
        Grid.SetRow(sensorTypeLabel, 0);
        sensorTypeLabel.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.SensorType), stringFormat: "{0} Sensor"));
        // Set once from a resource looked up at build time, so this colour does not follow later
        // changes to the resource, unlike a DynamicResource.
        sensorTypeLabel.SetValue(Label.TextColorProperty, FindStaticResource(PrimaryTextResourceKey));
        grid.Children.Add(sensorTypeLabel);

        var statusLabel = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 22.0,
            FontAttributes = FontAttributes.Bold,
        };
        Grid.SetRow(statusLabel, 0);
        statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.StatusLabel)));
        // Status text uses ActiveCalibratedColor rather than the fixed primary text colour used by
        // the type label next to it.
        statusLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(BaseAngleSensor.ActiveCalibratedColor)));
        grid.Children.Add(statusLabel);

        var orientationCaption = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 17.0,
            Text = "Orientation",
        };
        Grid.SetRow(orientationCaption, 1);
        grid.Children.Add(orientationCaption);

        var orientationValue = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 17.0,
        };
        Grid.SetRow(orientationValue, 1);
        orientationValue.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.ReversedLabel)));
        orientationValue.SetValue(Label.TextColorProperty, FindStaticResource(PrimaryTextResourceKey));
        grid.Children.Add(orientationValue);

        var voltageCaption = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 17.0,
            Text = "Voltage",
        };
        Grid.SetRow(voltageCaption, 2);
        grid.Children.Add(voltageCaption);

        var voltageValue = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 17.0,
        };
        Grid.SetRow(voltageValue, 2);
        // Three decimals, e.g. 4.5 renders as "4.500 V".
        voltageValue.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.Voltage), stringFormat: "{0:0.000} V"));
        // Live readings (voltage, absolute angle, position) take StatusColor; the static rows use
        // the primary text colour.
        voltageValue.SetBinding(Label.TextColorProperty, new Binding(nameof(BaseAngleSensor.StatusColor)));
        grid.Children.Add(voltageValue);

        var absoluteAngleCaption = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 17.0,
            Text = "Absolute Angle",
        };
        Grid.SetRow(absoluteAngleCaption, 3);
        grid.Children.Add(absoluteAngleCaption);

        var absoluteAngleValue = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 17.0,
        };
        Grid.SetRow(absoluteAngleValue, 3);
        // One decimal, e.g. 12.34 renders as "12.3 °".
        absoluteAngleValue.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.AbsoluteAngle), stringFormat: "{0:0.0} °"));
        absoluteAngleValue.SetBinding(Label.TextColorProperty, new Binding(nameof(BaseAngleSensor.StatusColor)));
        grid.Children.Add(absoluteAngleValue);

        var positionCaption = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 17.0,
            Text = "Position",
        };
        Grid.SetRow(positionCaption, 4);
        grid.Children.Add(positionCaption);

        var positionValue = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 17.0,
        };
        Grid.SetRow(positionValue, 4);
        positionValue.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.Position), stringFormat: "{0:0.0} %"));
        positionValue.SetBinding(Label.TextColorProperty, new Binding(nameof(BaseAngleSensor.StatusColor)));
        grid.Children.Add(positionValue);

        // Caption text is bound to MinLabel instead of fixed text like the other captions.
        var minCaption = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 17.0,
        };
        Grid.SetRow(minCaption, 5);
        minCaption.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.MinLabel)));
        grid.Children.Add(minCaption);

        var minAngleValue = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 17.0,
        };
        Grid.SetRow(minAngleValue, 5);
        minAngleValue.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.MinAngle), stringFormat: "{0:0.0} °"));
        minAngleValue.SetValue(Label.TextColorProperty, FindStaticResource(PrimaryTextResourceKey));
        grid.Children.Add(minAngleValue);

        var maxCaption = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 17.0,
        };
        Grid.SetRow(maxCaption, 6);
        maxCaption.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.MaxLabel)));
        grid.Children.Add(maxCaption);

        var maxAngleValue = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 17.0,
        };
        Grid.SetRow(maxAngleValue, 6);
        maxAngleValue.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.MaxAngle), stringFormat: "{0:0.0} °"));
        maxAngleValue.SetValue(Label.TextColorProperty, FindStaticResource(PrimaryTextResourceKey));
        grid.Children.Add(maxAngleValue);

        return grid;
    }

    /// <summary>
    /// Looks in this page's resources first, then the application's, so a page entry overrides an
    /// application entry with the same key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // Application.Current may be null; the null-conditional makes the comparison false and the
        // lookup falls through to the exception.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return value;
        }

        throw new InvalidOperationException($"StaticResource not found for key {key}");
    }
}
