/*
 * A MAUI content view that shows a weight held in kilograms as text in the unit chosen by an
 * IUnitSettings object. The change callbacks of ValueKg, ShowUnits, ApplyRounding and UnitSettings
 * all lead to UpdateValueLabel. It converts the value, optionally rounds it, formats it, and
 * writes the result to the read-only Text property. The control also subscribes to the settings'
 * ProductUnitChanged event, so a unit switch redraws the text even when no bindable property
 * changes. Until UnitSettings is assigned, nothing is drawn and Text keeps its empty default.
 */
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.Features.Dashboard.Controls
{
    public partial class ConvertingWeightLabel : global::Microsoft.Maui.Controls.ContentView
    {
        public ConvertingWeightLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Value invokded when the ValueKg property is changed. This will update the label text with the current setting unit.
        /// </summary>
        static void ValueKgPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var weightLabel = (ConvertingWeightLabel)bindable;

            UpdateValueLabel(weightLabel);
        }

        static void ValueBushelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var weightLabel = (ConvertingWeightLabel)bindable;

            UpdateValueLabel(weightLabel);
        }

        /// <summary>
        /// Value Updated when the apply rounding property is changed. This will update the label text.
        /// </summary>
        static void ApplyRoundingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var weightLabel = (ConvertingWeightLabel)bindable;

            UpdateValueLabel(weightLabel);
        }

        /// <summary>
        /// Value invoked when the ShowUnits property is updated. This will update the label text
        /// to show or not the current unit displayed at the end of the value.
        /// </summary>
        static void ShowUnitsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var weightLabel = (ConvertingWeightLabel)bindable;

            UpdateValueLabel(weightLabel);
        }

        /// <summary>
        /// Value invoked when the UnitSettings are updated.
        /// </summary>
        static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (ConvertingWeightLabel)bindable;

            // Detaching from the replaced settings object stops it from redrawing this label after
            // the swap. It also stops that object from keeping the label reachable through its
            // event list.
            if (oldValue is IUnitSettings oldUnitSettings)
            {
                oldUnitSettings.ProductUnitChanged -= label._unitChangeHandler;
            }

            if (newValue is IUnitSettings newUnitSettings)
            {
                // The current handler is removed before a new one is made, so a handler already
                // attached to this object is not attached twice.
                newUnitSettings.ProductUnitChanged -= label._unitChangeHandler;
                // The lambda captures this label, so each control instance has its own handler,
                // which is kept in a field for later removal.
                label._unitChangeHandler = (s, e) => UpdateValueLabel(label);

                newUnitSettings.ProductUnitChanged += label._unitChangeHandler;
            }

            // Redraw right away in the new unit. If the settings became null, UpdateValueLabel
            // returns early and the previous Text stays on screen.
            UpdateValueLabel(label);
        }

        /// <summary>
        /// Returns the appropriate string format for the current weight unit.
        /// </summary>
        string StringFormat
        {
            get
            {
                // Tonnes get three decimals and every other unit gets whole numbers with group
                // separators, formatted in the current culture. For example, 1234.6 becomes
                // "1,235", or "1,234.600" in tonnes. This getter dereferences UnitSettings, so it
                // is only read after the null check in UpdateValueLabel.
                return UnitSettings.WeightUnit is not WeightUnit.t ? "{0:#,##0}" : "{0:#,##0.000}";
            }
        }

        /// <summary>
        /// Null until the first settings object is assigned.
        /// </summary>
        private EventHandler<string> _unitChangeHandler;

        static void UpdateValueLabel(ConvertingWeightLabel weightLabel)
        {
            var unitSettings = weightLabel.UnitSettings;
            var applyRounding = weightLabel.ApplyRounding;
            var showUnits = weightLabel.ShowUnits;

            // Exit if unit settings are null.
            if (unitSettings is null)
                return;

            var unit = string.Empty;
            var displayValue = 0.0;

            var weightUnit = unitSettings.WeightUnit;
            // The unit suffix is the enum member's name, such as "t".
            unit = $"{weightUnit}";
            // The converter is called with the target unit as its parameter and must return a
            // boxed double, or the cast throws.
            displayValue = (double)unitSettings.WeightConverter.Convert(weightLabel.ValueKg, typeof(double), weightUnit, null);

            if (applyRounding)
            {
                // Rounding runs after conversion, so the step resolution applies in the display
                // unit.
                displayValue = unitSettings.RoundValueToStepResolution(displayValue);
            }

            var currentValue = string.Format(weightLabel.StringFormat, displayValue);
            // With ShowUnits on, a converted 1.5 in WeightUnit.t reads "1.500 t".
            currentValue = showUnits ? currentValue + " " + unit : currentValue;

            weightLabel.Text = currentValue;
        }

        /// <summary>
        /// Text has no change callback and a private setter, so only UpdateValueLabel writes it.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(ConvertingWeightLabel), defaultValue: string.Empty);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            private set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(propertyName: "LabelStyle", returnType: typeof(Style), declaringType: typeof(ConvertingWeightLabel), null);
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Defaults to 0.0. Each set triggers a full redraw.
        /// </summary>
        public static readonly BindableProperty ValueKgProperty = BindableProperty.Create(propertyName: "ValueKg", returnType: typeof(double), declaringType: typeof(ConvertingWeightLabel), defaultValue: 0.0, propertyChanged: ValueKgPropertyChanged);
        public double ValueKg
        {
            get { return (double)GetValue(ValueKgProperty); }
            set { SetValue(ValueKgProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the unit suffix is shown unless the caller turns it off.
        /// </summary>
        public static readonly BindableProperty ShowUnitsProperty = BindableProperty.Create(propertyName: "ShowUnits", returnType: typeof(bool), declaringType: typeof(ConvertingWeightLabel), defaultValue: true, propertyChanged: ShowUnitsPropertyChanged);

        public bool ShowUnits
        {
            get { return (bool)GetValue(ShowUnitsProperty); }
            set { SetValue(ShowUnitsProperty, value); }
        }

        /// <summary>
        /// Defaults to null, which leaves the label blank until settings are bound.
        /// </summary>
        public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(propertyName: "UnitSettings", returnType: typeof(IUnitSettings), declaringType: typeof(ConvertingWeightLabel), defaultValue: null, propertyChanged: UnitSettingsPropertyChanged);
        public IUnitSettings UnitSettings
        {
            get { return (IUnitSettings)GetValue(UnitSettingsProperty); }
            set { SetValue(UnitSettingsProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so the converted value is shown unrounded unless the caller turns
        /// rounding on.
        /// </summary>
        public static readonly BindableProperty ApplyRoundingProperty = BindableProperty.Create(propertyName: "ApplyRounding", returnType: typeof(bool), declaringType: typeof(ConvertingWeightLabel), defaultValue: false, propertyChanged: ApplyRoundingPropertyChanged);
        public bool ApplyRounding
        {
            get { return (bool)GetValue(ApplyRoundingProperty); }
            set { SetValue(ApplyRoundingProperty, value); }
        }
    }
}
