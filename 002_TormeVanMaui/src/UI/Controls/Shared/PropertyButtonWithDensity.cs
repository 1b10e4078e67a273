/*
 * Extends PropertyButtonText by computing its Text from a kilogram value. The current UnitSettings
 * decide whether it is shown as a volume, using Density, or as a weight, each with that setting's
 * unit label. The name, command and editing flag come from the base class, and a PropertyChanged
 * from the bound settings object redraws the value.
 */
using System.ComponentModel;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A form's property button for a weight kept in kg: the name over the value in the selected unit (bushels and
/// cubic metres through the crop's density); pressing it runs its command.
/// </summary>
public class PropertyButtonWithDensity : PropertyButtonText
{
    public static readonly BindableProperty KgValueProperty = BindableProperty.Create(nameof(KgValue), typeof(double), typeof(PropertyButtonWithDensity), 0.0, propertyChanged: (b, o, n) => ((PropertyButtonWithDensity)b).UpdateValue());
    public static readonly BindableProperty DensityProperty = BindableProperty.Create(nameof(Density), typeof(double), typeof(PropertyButtonWithDensity), 0.0, propertyChanged: (b, o, n) => ((PropertyButtonWithDensity)b).UpdateValue());
    public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(PropertyButtonWithDensity), null, propertyChanged: UnitSettingsPropertyChanged);

    public double KgValue { get => (double)GetValue(KgValueProperty); set => SetValue(KgValueProperty, value); }
    public double Density { get => (double)GetValue(DensityProperty); set => SetValue(DensityProperty, value); }
    public IUnitSettings UnitSettings { get => (IUnitSettings)GetValue(UnitSettingsProperty); set => SetValue(UnitSettingsProperty, value); }

    private static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var button = (PropertyButtonWithDensity)bindable;
        // Moves the PropertyChanged subscription from the old settings object to the new one, so
        // only the current settings trigger redraws.
        if (oldValue is IUnitSettings oldSettings)
            oldSettings.PropertyChanged -= button.OnUnitSettingsChanged;
        if (newValue is IUnitSettings newSettings)
            newSettings.PropertyChanged += button.OnUnitSettingsChanged;
        button.UpdateValue();
    }

    private void OnUnitSettingsChanged(object sender, PropertyChangedEventArgs e) => UpdateValue();

    private void UpdateValue()
    {
        // Without settings, Text is left as it was, not cleared. Any UnitType other than Volume
        // falls to the weight branch. Both branches round to whole numbers with grouping, so
        // 1234.6 shows as "1,235".
        if (UnitSettings is { } settings)
            Text = settings.UnitType == UnitType.Volume
                ? $"{UnitManager.ConvertToSelectedVolume(KgValue, Density):#,##0} {EnumHelper.ToString(settings.VolumeUnit, true)}"
                : $"{UnitManager.ConvertToSelectedWeight(KgValue):#,##0} {EnumHelper.ToString(settings.WeightUnit, true)}";
    }
}
