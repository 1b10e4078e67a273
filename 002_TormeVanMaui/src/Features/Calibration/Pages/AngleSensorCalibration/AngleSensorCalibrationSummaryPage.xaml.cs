/*
 * Builds, in code, the card template the calibration summary page uses to show each angle sensor,
 * and hands it to the template selector declared in the page's XAML. The constructor loads the
 * XAML and binds the page to its view model. It then replaces both the base and spout Z templates
 * on the selector with one shared code-built template. Each card is a ten-row grid whose labels
 * bind to a sensor's properties, with captions left-aligned and values right-aligned in the same
 * cell. Fixed text colours come from a resource looked up first in the page and then in the
 * application.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using Velmezo.SyvofenApp.Maui.Features.Calibration.Pages.AngleSensorCalibration.TemplateSelectors;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class AngleSensorCalibrationSummaryPage : BasePage
{
    public AngleSensorCalibrationSummaryPage(AngleSensorCalibrationSummaryPageViewModel vm) : base(vm, "Calibration Summary")
    {
        // InitializeComponent must run before the resource lookup below, because the selector
        // comes from the page's XAML resources; the lookup and cast fail if that key is missing or
        // holds another type.
        InitializeComponent();
        this.BindingContext = vm;
        // The sensor cards show the sensor's own readings and limits (the XAML's templates name members a sensor doesn't have).
        var selector = (SensorSummaryTemplateSelector)Resources["SensorSummaryTemplateSelector"];
        // Both selector properties get the same template instance, so base and spout Z sensors
        // render identical cards.
        selector.BaseSensorSummaryTemplate = selector.SpoutZSensorSummaryTemplate = CreateSensorSummaryTemplate();
    }

    private const string PrimaryTextKey = "PrimaryText";
    /// <summary>
    /// Example: an angle of 12.345 shows as "12.3 °".
    /// </summary>
    private const string AngleFormat = "{0:0.0} °";

    private DataTemplate CreateSensorSummaryTemplate()
    {
        // The factory runs once per card, so each sensor gets its own grid; the bindings name no
        // source and resolve against the card's binding context, the sensor item.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowSpacing = 2,
                Padding = new Thickness(8)
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(BaseAngleSensor.CalibratedColor)));

            // Ten equal star rows, indexed 0 to 9, one per line of the card; adding a line means
            // raising this count.
            for (var row = 0; row < 10; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            }

            var title = AddSummaryLabel(grid, 0, LayoutOptions.Start, 22);
            title.FontAttributes = FontAttributes.Bold;
            title.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.SensorType), stringFormat: "{0} Sensor"));
            title.TextColor = GetStaticResource(PrimaryTextKey) as Color;

            // With no column definitions every label sits in the single column, so the Start
            // caption and the End value share a row side by side.
            var status = AddSummaryLabel(grid, 0, LayoutOptions.End, 22);
            status.FontAttributes = FontAttributes.Bold;
            status.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.StatusLabel)));
            status.SetBinding(Label.TextColorProperty, new Binding(nameof(BaseAngleSensor.ActiveCalibratedColor)));

            AddSummaryLabel(grid, 1, LayoutOptions.Start, 17).Text = "Orientation";
            var orientation = AddSummaryLabel(grid, 1, LayoutOptions.End, 17);
            orientation.SetBinding(Label.TextProperty, new Binding(nameof(BaseAngleSensor.ReversedLabel)));
            orientation.TextColor = GetStaticResource(PrimaryTextKey) as Color;

            AddSummaryLabel(grid, 2, LayoutOptions.Start, 17).Text = "Voltage";
            AddStatusValue(grid, 2, nameof(BaseAngleSensor.Voltage), "{0:0.000} V");

            AddSummaryLabel(grid, 3, LayoutOptions.Start, 17).Text = "Absolute Angle";
            AddStatusValue(grid, 3, nameof(BaseAngleSensor.AbsoluteAngle), AngleFormat);

            AddSummaryLabel(grid, 4, LayoutOptions.Start, 17).Text = "Position";
            AddStatusValue(grid, 4, nameof(BaseAngleSensor.Position), "{0:0.0} %");

            AddAngleRow(grid, 5, nameof(BaseAngleSensor.MinHardstopLabel), nameof(BaseAngleSensor.MinHardstopAngle));
            AddAngleRow(grid, 6, nameof(BaseAngleSensor.MinLabel), nameof(BaseAngleSensor.MinAngle));
            AddAngleRow(grid, 7, nameof(BaseAngleSensor.MaxLabel), nameof(BaseAngleSensor.MaxAngle));
            AddAngleRow(grid, 8, nameof(BaseAngleSensor.MaxHardstopLabel), nameof(BaseAngleSensor.MaxHardstopAngle));
            AddAngleRow(grid, 9, nameof(BaseAngleSensor.StoredLabel), nameof(BaseAngleSensor.StoredAngle));

            return grid;
        });
    }

    private static Label AddSummaryLabel(Grid grid, int row, LayoutOptions horizontalOptions, double fontSize)
    {
        var label = new Label
        {
            HorizontalOptions = horizontalOptions,
            FontSize = fontSize
        };
        Grid.SetRow(label, row);
        grid.Children.Add(label);
        return label;
    }

    private static void AddStatusValue(Grid grid, int row, string valuePath, string stringFormat)
    {
        var value = AddSummaryLabel(grid, row, LayoutOptions.End, 17);
        value.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: stringFormat));
        // Live readings take their colour from the sensor's status, unlike the angle rows, which
        // use the fixed primary text colour.
        value.SetBinding(Label.TextColorProperty, new Binding(nameof(BaseAngleSensor.StatusColor)));
    }

    private void AddAngleRow(Grid grid, int row, string captionPath, string anglePath)
    {
        var caption = AddSummaryLabel(grid, row, LayoutOptions.Start, 17);
        caption.SetBinding(Label.TextProperty, new Binding(captionPath));

        var angle = AddSummaryLabel(grid, row, LayoutOptions.End, 17);
        angle.SetBinding(Label.TextProperty, new Binding(anglePath, stringFormat: AngleFormat));
        angle.TextColor = GetStaticResource(PrimaryTextKey) as Color;
    }

    private object? GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // Comparing with true makes a null Application.Current count as not found, so the method
        // falls through to return null and the as-casts in the callers yield a null colour.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return value;
        }

        return null;
    }
}
