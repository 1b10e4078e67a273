/*
 * Shows a yield figure as text: a quantity divided by an area, followed by the unit pair. The
 * quantity is kilograms converted to the chosen weight unit, or bushels for volume. Changes to
 * ValueKg, ValueAcre, ValueBushel or UnitSettings call UpdateLabel, which recomputes Text. The
 * control also listens to ProductUnitChanged on the current settings object, so a unit switch
 * redraws it without any property change.
 */
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.UI.Controls.Shared
{
    public partial class YieldLabel :ContentView
    {
        public YieldLabel()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty LabelStyleProperty =
            BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(YieldLabel),
                null, BindingMode.TwoWay);

        public Style LabelStyle
        {
            get => (Style)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }


        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(YieldLabel),
                string.Empty, BindingMode.TwoWay);

        /// <summary>
        /// The setter is private, so in code only UpdateLabel assigns it, and the displayed text is
        /// recomputed on every update.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            private set => SetValue(TextProperty, value);
        }
        public static readonly BindableProperty UnitSettingsProperty =
            BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(YieldLabel),
                default(IUnitSettings), BindingMode.TwoWay, null, UnitSettingsPropertyChanged);

        public IUnitSettings UnitSettings
        {
            get => (IUnitSettings)GetValue(UnitSettingsProperty);
            set => SetValue(UnitSettingsProperty, value);
        }
        public static readonly BindableProperty ValueAcreProperty =
            BindableProperty.Create(nameof(ValueAcre), typeof(double), typeof(YieldLabel),
                0d, BindingMode.TwoWay, propertyChanged: ValueAcrePropertyChanged);
        /// <summary>
        /// Handler currently attached to the bound settings' ProductUnitChanged; it is kept so it
        /// can be detached when UnitSettings is replaced.
        /// </summary>
        private EventHandler<string> _unitChangeHandler;

        public double ValueAcre
        {
            get => (double)GetValue(ValueAcreProperty);
            set => SetValue(ValueAcreProperty, value);
        }
        public static readonly BindableProperty ValueKgProperty =
            BindableProperty.Create(nameof(ValueKg), typeof(double), typeof(YieldLabel),
                0d, BindingMode.TwoWay, propertyChanged: ValueKgPropertyChanged);

        public double ValueKg
        {
            get => (double)GetValue(ValueKgProperty);
            set => SetValue(ValueKgProperty, value);
        }
        public static readonly BindableProperty ValueBushelProperty =
             BindableProperty.Create(nameof(ValueBushel), typeof(double), typeof(YieldLabel),
                 0d, BindingMode.TwoWay, propertyChanged: ValueBushelPropertyChanged);

        public double ValueBushel
        {
            get => (double)GetValue(ValueBushelProperty);
            set => SetValue(ValueBushelProperty, value);
        }
        private static void ValueKgPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (YieldLabel)bindable;
            UpdateLabel(label);
        }

        private static void ValueAcrePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (YieldLabel)bindable;
            UpdateLabel(label);
        }
        private static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            
            var label = (YieldLabel)bindable;
            // Detaching from the previous settings stops a replaced settings object from still
            // redrawing this label.
            if (oldValue is IUnitSettings oldSettings)
            {
                oldSettings.ProductUnitChanged -= label._unitChangeHandler;
            }

            if (newValue is IUnitSettings newSettings)
            {
                // Removing first keeps the label's previous handler from being attached twice if
                // the same settings object is set again; the new closure is then stored so the
                // next change can remove it.
                newSettings.ProductUnitChanged -= label._unitChangeHandler;
                label._unitChangeHandler = (s, e) => { UpdateLabel(label); };

                newSettings.ProductUnitChanged += label._unitChangeHandler;
            }
            UpdateLabel(label);
        }
        private static void ValueBushelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (YieldLabel)bindable;
            UpdateLabel(label);
        }
        private static void UpdateLabel(YieldLabel label)
        {
            // ValueAcre is the area divisor; it is read into a local because a hectare setting
            // rescales it below without changing the property.
            var valueAcre = label.ValueAcre;

            var successfulConversion = 0d;

            var settings = label.UnitSettings;

            // With no settings the method does nothing, so Text keeps whatever it last showed.
            if (settings != null)
            {

                string unitText = string.Empty;
                double conversionValue = 0;

                switch (settings.UnitType)
                {
                    case UnitType.Weight:
                        {
                            var weightUnit = settings.WeightUnit;
                            var valueKg = label.ValueKg;
                            var weightConverter = settings.WeightConverter;

                            
                            unitText = $"{weightUnit}";

                            // The converter gets the kilogram value with the target weight unit as
                            // its parameter, and its result is cast to double; for example, if it
                            // returns 5000, that becomes the numerator.
                            conversionValue = (double)weightConverter.Convert(valueKg, typeof(double), weightUnit, null);

                        }

                        break;
                    case UnitType.Volume:
                        {
                            var volumeUnit = settings.VolumeUnit;
                            var valueBushel = label.ValueBushel;

                            unitText = volumeUnit.ToString(true) ?? "";

                            // Bushel values are used unchanged, with no conversion to the chosen
                            // volume unit.
                            conversionValue = valueBushel;
                        }
                        break;
                }


                // For hectares the area is divided by ACRES_PER_HECTARE before it is used as the
                // divisor.
                if (settings.AreaUnit == AreaUnit.ha)
                {
                    valueAcre = valueAcre / EConstants.ACRES_PER_HECTARE;

                }

                // A zero area gives 0 instead of dividing, so the label never shows an infinite
                // value.
                if (valueAcre == 0)
                {
                    successfulConversion = 0;
                }

                else
                {
                    // Worked example: conversionValue 5000 and area 2 give 2500.
                    successfulConversion = conversionValue / valueAcre;
                }

                // Three decimals are used whenever the weight unit is t or the volume unit is m3,
                // whichever UnitType is active. Otherwise the value is a whole number with
                // thousands separators, so 2500 shows as "2,500" and 2.5 as "2.500" or "3".
                string output = (settings.WeightUnit == WeightUnit.t || settings.VolumeUnit == VolumeUnit.m3) ? $"{successfulConversion:#,##0.000}" : $"{successfulConversion:#,##0}";

                // Any UnitType other than Weight or Volume leaves unitText empty and
                // conversionValue 0, giving "0 /" followed by the area unit.
                unitText = $"{unitText}/{settings.AreaUnit}";

                output = output + " " + unitText;

                label.Text = output;
            }
        }

    }
}
