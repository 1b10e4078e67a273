/*
 * Holds the inputs for a content view whose layout comes from its paired XAML: a title, a command,
 * a unit type, unit settings, and volume in bushels and weight in kilograms, each paired with a
 * capacity. Each CLR property only wraps GetValue and SetValue on its static BindableProperty, so
 * values from code, bindings and styles all go to the same store. Every property defaults to
 * two-way binding, so a binding that names no mode also writes changes made on the control back to
 * its source.
 */
using Microsoft.Maui.Controls;
using System.Windows.Input;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace Velmezo.SyvofenApp.Maui.Features.BinOperations.Controls;

public partial class BinTransferGaugeButtonControl : ContentView
{
    public static readonly BindableProperty UnitTypeProperty = BindableProperty.Create(
        nameof(UnitType), typeof(UnitType), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(
        nameof(UnitSettings), typeof(IUnitSettings), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    /// <summary>
    /// Volume is held in bushels and weight in kilograms, each next to a matching capacity; no
    /// conversion between volume and weight happens in this class.
    /// </summary>
    public static readonly BindableProperty VolumeBushelsCapacityProperty = BindableProperty.Create(
        nameof(VolumeBushelsCapacity), typeof(double), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    public static readonly BindableProperty VolumeBushelsProperty = BindableProperty.Create(
        nameof(VolumeBushels), typeof(double), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    public static readonly BindableProperty WeightKgCapacityProperty = BindableProperty.Create(
        nameof(WeightKgCapacity), typeof(double), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    public static readonly BindableProperty WeightKgProperty = BindableProperty.Create(
        nameof(WeightKg), typeof(double), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    /// <summary>
    /// Unlike the other properties, this one is given an explicit starting value of
    /// UnitType.Volume.
    /// </summary>
    public static readonly BindableProperty CurrentUnitTypeProperty = BindableProperty.Create(
        nameof(CurrentUnitType), typeof(UnitType), typeof(LabelledGaugeControl), UnitType.Volume,
        BindingMode.TwoWay);

    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(BinTransferGaugeButtonControl), null, BindingMode.TwoWay);

    /// <summary>
    /// Holds the command for the control's button; this class only stores it and never executes it.
    /// </summary>
    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(
        nameof(ButtonCommand), typeof(ICommand), typeof(FACaretDownButton), null, BindingMode.TwoWay);

    public BinTransferGaugeButtonControl()
    {
        // Loads the paired XAML layout; elements named in that layout can be used only after this
        // call.
        InitializeComponent();
    }

    /// <summary>
    /// Kept apart from CurrentUnitType; nothing in this class copies one into the other.
    /// </summary>
    public UnitType UnitType
    {
        get { return (UnitType)GetValue(UnitTypeProperty); }
        set { SetValue(UnitTypeProperty, value); }
    }
    public IUnitSettings UnitSettings
    {
        get { return (IUnitSettings)GetValue(UnitSettingsProperty); }
        set { SetValue(UnitSettingsProperty, value); }
    }
    public double VolumeBushelsCapacity
    {
        get { return (double)GetValue(VolumeBushelsCapacityProperty); }
        set { SetValue(VolumeBushelsCapacityProperty, value); }
    }
    public double VolumeBushels
    {
        get { return (double)GetValue(VolumeBushelsProperty); }
        set { SetValue(VolumeBushelsProperty, value); }
    }
    public double WeightKgCapacity
    {
        get { return (double)GetValue(WeightKgCapacityProperty); }
        set { SetValue(WeightKgCapacityProperty, value); }
    }
    public double WeightKg
    {
        get { return (double)GetValue(WeightKgProperty); }
        set { SetValue(WeightKgProperty, value); }
    }
    public UnitType CurrentUnitType
    {
        get { return (UnitType)GetValue(CurrentUnitTypeProperty); }
        set { SetValue(CurrentUnitTypeProperty, value); }
    }
    /// <summary>
    /// A null title is allowed, since the property's default is null.
    /// </summary>
    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }
    public ICommand ButtonCommand
    {
        get { return (ICommand)GetValue(ButtonCommandProperty); }
        set { SetValue(ButtonCommandProperty, value); }
    }

}
