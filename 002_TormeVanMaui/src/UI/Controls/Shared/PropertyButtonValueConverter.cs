/*
 * Shows a name over one of two capacities, chosen by CurrentUnitType: a weight kept in kilograms
 * or a volume kept in bushels. The value is converted through UnitManager and suffixed with the
 * unit label taken from UnitSettings. Every input property, and every PropertyChanged raised by
 * the current UnitSettings object, leads to one full redraw of the button text. Pressing runs
 * ButtonCommand with CommandParameter while IsEditingEnabled is true.
 */
using System.ComponentModel;
using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A form's property button for a quantity: the name over the value in the selected unit (CurrentUnitType "Weight"
/// shows WeightCapacityKg, "Volume" shows VolumeCapacityBushels); pressing it runs its command while editing is enabled.
/// </summary>
public class PropertyButtonValueConverter : ContentView
{
    public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(PropertyButtonValueConverter), string.Empty, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b).UpdateText());
    /// <summary>
    /// Typed as object so either a UnitType value or its name as a string can be bound; both pass
    /// through the text parse in UpdateText.
    /// </summary>
    public static readonly BindableProperty CurrentUnitTypeProperty = BindableProperty.Create(nameof(CurrentUnitType), typeof(object), typeof(PropertyButtonValueConverter), null, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b).UpdateText());
    public static readonly BindableProperty WeightCapacityKgProperty = BindableProperty.Create(nameof(WeightCapacityKg), typeof(double), typeof(PropertyButtonValueConverter), 0.0, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b).UpdateText());
    public static readonly BindableProperty VolumeCapacityBushelsProperty = BindableProperty.Create(nameof(VolumeCapacityBushels), typeof(double), typeof(PropertyButtonValueConverter), 0.0, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b).UpdateText());
    public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(PropertyButtonValueConverter), null, propertyChanged: UnitSettingsPropertyChanged);
    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(PropertyButtonValueConverter), null, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b)._button.Command = (ICommand)n);
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(PropertyButtonValueConverter), null, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b)._button.CommandParameter = n);
    /// <summary>
    /// As with the other callbacks, the default true is never pushed, so the button starts enabled
    /// until this is set to false.
    /// </summary>
    public static readonly BindableProperty IsEditingEnabledProperty = BindableProperty.Create(nameof(IsEditingEnabled), typeof(bool), typeof(PropertyButtonValueConverter), true, propertyChanged: (b, o, n) => ((PropertyButtonValueConverter)b)._button.IsEnabled = (bool)n);

    private readonly Button _button = new() { BackgroundColor = Colors.LightGray, TextColor = Colors.Black };

    public PropertyButtonValueConverter()
    {
        Content = _button;
    }

    public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
    public object CurrentUnitType { get => GetValue(CurrentUnitTypeProperty); set => SetValue(CurrentUnitTypeProperty, value); }
    public double WeightCapacityKg { get => (double)GetValue(WeightCapacityKgProperty); set => SetValue(WeightCapacityKgProperty, value); }
    public double VolumeCapacityBushels { get => (double)GetValue(VolumeCapacityBushelsProperty); set => SetValue(VolumeCapacityBushelsProperty, value); }
    public IUnitSettings UnitSettings { get => (IUnitSettings)GetValue(UnitSettingsProperty); set => SetValue(UnitSettingsProperty, value); }
    public ICommand ButtonCommand { get => (ICommand)GetValue(ButtonCommandProperty); set => SetValue(ButtonCommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public bool IsEditingEnabled { get => (bool)GetValue(IsEditingEnabledProperty); set => SetValue(IsEditingEnabledProperty, value); }

    /// <summary>
    /// A change of the chosen units redraws the value.
    /// </summary>
    private static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var button = (PropertyButtonValueConverter)bindable;
        // Detaches from the replaced settings so their later changes no longer redraw this button
        // and their event no longer holds a reference to it.
        if (oldValue is IUnitSettings oldSettings)
            oldSettings.PropertyChanged -= button.OnUnitSettingsChanged;
        if (newValue is IUnitSettings newSettings)
            newSettings.PropertyChanged += button.OnUnitSettingsChanged;
        // Redraws at once for the new settings, or with an empty value when the settings were
        // cleared to null.
        button.UpdateText();
    }

    private void OnUnitSettingsChanged(object sender, PropertyChangedEventArgs e) => UpdateText();

    private void UpdateText()
    {
        var value = string.Empty;
        // Both conditions must hold for a value to show. With no settings, or with a
        // CurrentUnitType that is null or a string that is not a UnitType name or number, the
        // button shows only the name and an empty second line.
        if (UnitSettings is { } settings && Enum.TryParse<UnitType>($"{CurrentUnitType}", out var unitType))
        {
            // Any other UnitType keeps the empty value. The #,##0 format rounds to a whole number
            // with the current culture's group separators, so 12345.6 becomes "12,346" under an
            // English culture.
            value = unitType switch
            {
                UnitType.Weight => $"{UnitManager.ConvertToSelectedWeight(WeightCapacityKg):#,##0} {EnumHelper.ToString(settings.WeightUnit, true)}",
                UnitType.Volume => $"{UnitManager.ConvertBuToSelectedVolume(VolumeCapacityBushels):#,##0} {EnumHelper.ToString(settings.VolumeUnit, true)}",
                _ => value
            };
        }
        // The line break is written even when the value is empty, so the name always sits on the
        // first line.
        _button.Text = $"{Name}\n{value}";
    }
}
