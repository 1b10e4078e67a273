using Microsoft.Maui.Controls;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class AngleSensorCalibrationSummaryPage :BasePage
{
    /// <summary>
    /// Builds the per-sensor card; each binding path is relative to the item's BindingContext, so
    /// items are expected to expose the BaseAngleSensor members named here.
    /// </summary>
    private static DataTemplate CreateSensorSummaryTemplate()
    {
        // The factory lambda runs once per realized item, so every card gets its own views and
        // bindings rather than sharing one instance.
        return new DataTemplate(() =>
        {
            var calibratedIndicator = new BoxView { WidthRequest = 12, HeightRequest = 12 };
            calibratedIndicator.SetBinding(BoxView.ColorProperty, nameof(BaseAngleSensor.CalibratedColor));

            var sensorTypeLabel = new Label { FontAttributes = FontAttributes.Bold };
            sensorTypeLabel.SetBinding(Label.TextProperty, nameof(BaseAngleSensor.SensorType));

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, nameof(BaseAngleSensor.StatusLabel));
            // Status text takes its color from ActiveCalibratedColor, while the live readings
            // below use StatusColor, so the two can differ on the same card.
            statusLabel.SetBinding(Label.TextColorProperty, nameof(BaseAngleSensor.ActiveCalibratedColor));

            var reversedLabel = new Label();
            reversedLabel.SetBinding(Label.TextProperty, nameof(BaseAngleSensor.ReversedLabel));

            var content = new VerticalStackLayout
            {
                Spacing = 4,
                Children =
                {
                    new HorizontalStackLayout { Spacing = 8, Children = { calibratedIndicator, sensorTypeLabel } },
                    statusLabel,
                    reversedLabel,
                    CreateReadingLabel(nameof(BaseAngleSensor.Voltage)),
                    CreateReadingLabel(nameof(BaseAngleSensor.AbsoluteAngle)),
                    CreateReadingLabel(nameof(BaseAngleSensor.Position)),
                    CreateValueRow(nameof(BaseAngleSensor.MinHardstopLabel), nameof(BaseAngleSensor.MinHardstopAngle)),
                    CreateValueRow(nameof(BaseAngleSensor.MinLabel), nameof(BaseAngleSensor.MinAngle)),
                    CreateValueRow(nameof(BaseAngleSensor.MaxLabel), nameof(BaseAngleSensor.MaxAngle)),
                    CreateValueRow(nameof(BaseAngleSensor.MaxHardstopLabel), nameof(BaseAngleSensor.MaxHardstopAngle)),
                    CreateValueRow(nameof(BaseAngleSensor.StoredLabel), nameof(BaseAngleSensor.StoredAngle))
                }
            };

            return new Border { Padding = 8, Content = content };
        });
    }

    /// <summary>
    /// Used for the live readings: voltage, absolute angle and position all share the StatusColor
    /// text color.
    /// </summary>
    private static Label CreateReadingLabel(string valuePath)
    {
        var label = new Label();
        label.SetBinding(Label.TextProperty, valuePath);
        label.SetBinding(Label.TextColorProperty, nameof(BaseAngleSensor.StatusColor));
        return label;
    }

    /// <summary>
    /// Caption and value are both bound, so the caption text comes from the sensor item rather than
    /// being fixed on the page.
    /// </summary>
    private static HorizontalStackLayout CreateValueRow(string captionPath, string valuePath)
    {
        var caption = new Label();
        caption.SetBinding(Label.TextProperty, captionPath);

        var value = new Label();
        value.SetBinding(Label.TextProperty, valuePath);

        return new HorizontalStackLayout { Spacing = 8, Children = { caption, value } };
    }
}
