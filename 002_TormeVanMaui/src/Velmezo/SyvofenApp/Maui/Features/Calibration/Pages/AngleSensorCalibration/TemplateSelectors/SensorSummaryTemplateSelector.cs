/*
 * Picks the data template for a sensor summary item from the item's runtime type and throws
 * NotSupportedException for any other type, so every bound item must be one of the two handled
 * sensor types.
 */
using TormeVan.Parameters.MachineSensorReading.AngleSensors;

namespace Velmezo.SyvofenApp.Maui.Features.Calibration.Pages.AngleSensorCalibration.TemplateSelectors
{
    public class SensorSummaryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BaseSensorSummaryTemplate { get; set; }
        public DataTemplate SpoutZSensorSummaryTemplate { get; set; }

        /// <summary>
        /// The first matching arm wins, so an item that matches both types gets the SpoutZ
        /// template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            => item switch
            {
                SpoutZAngleSensorModel => SpoutZSensorSummaryTemplate,
                BaseAngleSensor => BaseSensorSummaryTemplate,
                _ => throw new NotSupportedException($"{item.GetType().Name} is not a valid Sensor Summary Template type")
            };
    }
}
