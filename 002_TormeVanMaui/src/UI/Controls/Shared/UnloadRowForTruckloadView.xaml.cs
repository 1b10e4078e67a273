/*
 * Provides a reusable row control that shows the details of one unload: crop, field, bin, start
 * and end times, weight in kilograms and bushels, unit settings, calibration factor and moisture.
 * Each public property is a thin wrapper over GetValue and SetValue on its static
 * BindableProperty, so values from a parent's bindings and values set in code share one store. All
 * properties are registered two-way, so a change made on the control's side is pushed back to the
 * bound source.
 */
using TormeVan.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;


namespace TormeVan.Maui.UI.Controls.Shared
{
    public partial class UnloadRowForTruckloadView : ContentView
    {
        public UnloadRowForTruckloadView() {
            // Builds the child elements declared in the companion markup; it must run before any
            // of them are read or shown.
            InitializeComponent();
        }
      
        /// <summary>
        /// Registered with a null default, so CropName reads null until a binding or caller assigns
        /// it.
        /// </summary>
        public static readonly BindableProperty CropNameProperty = BindableProperty.Create(
            nameof(CropName),
            typeof(string),
            typeof(UnloadRowForTruckloadView),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Bindings write through SetValue directly and skip this setter, so any logic added here
        /// would not run for bound updates; use a propertyChanged callback on the registration
        /// instead.
        /// </summary>
        public string CropName
        {
            get => (string)GetValue(CropNameProperty);
            set => SetValue(CropNameProperty, value);
        }

        public static readonly BindableProperty FieldNameProperty = BindableProperty.Create(
             nameof(FieldName),
             typeof(string),
             typeof(UnloadRowForTruckloadView),
             null,
             BindingMode.TwoWay);

        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }


        public static readonly BindableProperty BinNameProperty = BindableProperty.Create(
            nameof(BinName),
            typeof(string),
            typeof(UnloadRowForTruckloadView),
            null,
            BindingMode.TwoWay);

        public string BinName
        {
            get => (string)GetValue(BinNameProperty);
            set => SetValue(BinNameProperty, value);
        }


        /// <summary>
        /// Start and end times are stored as plain text, so this control never parses them and any
        /// formatting must happen in the bound source.
        /// </summary>
        public static readonly BindableProperty StartDateTimeProperty = BindableProperty.Create(
            nameof(StartDateTime),
            typeof(string),
            typeof(UnloadRowForTruckloadView),
            null,
            BindingMode.TwoWay);
        public string StartDateTime
        {
            get => (string)GetValue(StartDateTimeProperty);
            set => SetValue(StartDateTimeProperty, value);
        }


        public static readonly BindableProperty EndDateTimeProperty = BindableProperty.Create(
            nameof(EndDateTime),
            typeof(string),
            typeof(UnloadRowForTruckloadView),
            null,
            BindingMode.TwoWay);
        public string EndDateTime
        {
            get => (string)GetValue(EndDateTimeProperty);
            set => SetValue(EndDateTimeProperty, value);
        }


        /// <summary>
        /// The name passed through nameof must match the CLR property name, because markup bindings
        /// look the property up by that name.
        /// </summary>
        public static readonly BindableProperty ValueKgProperty = BindableProperty.Create(
            nameof(ValueKg),
            typeof(double),
            typeof(UnloadRowView),
            null,
            BindingMode.TwoWay);

        public double ValueKg
        {
            get => (double)GetValue(ValueKgProperty);
            set => SetValue(ValueKgProperty, value);
        }

        public static readonly BindableProperty ValueBushelProperty = BindableProperty.Create(
            nameof(ValueBushel),
            typeof(double),
            typeof(UnloadRowView),
            null,
            BindingMode.TwoWay);

        public double ValueBushel
        {
            get => (double)GetValue(ValueBushelProperty);
            set => SetValue(ValueBushelProperty, value);
        }

        /// <summary>
        /// Typed as the interface, so any IUnitSettings implementation can be bound; the getter's
        /// cast yields null until a value is assigned.
        /// </summary>
        public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(
            nameof(UnitSettings),
            typeof(IUnitSettings),
            typeof(UnloadRowView),
            null,
            BindingMode.TwoWay);

        public IUnitSettings UnitSettings
        {
            get => (IUnitSettings)GetValue(UnitSettingsProperty);
            set => SetValue(UnitSettingsProperty, value);
        }


        /// <summary>
        /// Held as text like the dates, so the control does no numeric handling of the factor.
        /// </summary>
        public static readonly BindableProperty CalibrationFactorProperty = BindableProperty.Create(
            nameof(CalibrationFactor),
            typeof(string),
            typeof(UnloadRowForTruckloadView),
            null,
            BindingMode.TwoWay);
        public string CalibrationFactor
        {
            get => (string)GetValue(CalibrationFactorProperty);
            set => SetValue(CalibrationFactorProperty, value);
        }


        public static readonly BindableProperty CropMoistureProperty = BindableProperty.Create(
                    nameof(CropMoisture),
                    typeof(double),
                    typeof(UnloadRowForTruckloadView),
                    null,
                    BindingMode.TwoWay);

        /// <summary>
        /// Like ValueKg and ValueBushel, this is stored as a double, so a bound source must supply
        /// a number and not formatted text.
        /// </summary>
        public double CropMoisture
        {
            get => (double)GetValue(CropMoistureProperty);
            set => SetValue(CropMoistureProperty, value);
        }


    }

}
