/*
 * A content view that exposes an angle sensor and an acknowledge command as bindable properties,
 * so a page can bind both into the layout that InitializeComponent builds.
 */
namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls
{
    public partial class InstructionsControl : ContentView
    {
        public InstructionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without a default value, so Sensor reads null until a binding or setter
        /// supplies one; the getter casts whatever value is stored.
        /// </summary>
        public static readonly BindableProperty SensorProperty = BindableProperty.Create(nameof(Sensor), typeof(TormeVan.Parameters.MachineSensorReading.AngleSensors.BaseAngleSensor), typeof(InstructionsControl));
        public TormeVan.Parameters.MachineSensorReading.AngleSensors.BaseAngleSensor Sensor
        {
            get { return (TormeVan.Parameters.MachineSensorReading.AngleSensors.BaseAngleSensor)GetValue(SensorProperty); }
            set { SetValue(SensorProperty, value); }
        }

        /// <summary>
        /// Also has no default, so the command stays null until bound; nothing in this class
        /// invokes it.
        /// </summary>
        public static readonly BindableProperty AcknowledgeInstructionsCommandProperty = BindableProperty.Create(nameof(AcknowledgeInstructionsCommand), typeof(System.Windows.Input.ICommand), typeof(InstructionsControl));
        public System.Windows.Input.ICommand AcknowledgeInstructionsCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(AcknowledgeInstructionsCommandProperty); }
            set { SetValue(AcknowledgeInstructionsCommandProperty, value); }
        }
    }
}
