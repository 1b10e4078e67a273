/*
 * Three private buttons are placed side by side and driven entirely through bindable properties.
 * Each command property hands its new value straight to the matching button in a change callback.
 * CurrentTab's callback restyles all three buttons at once. The constructor builds the layout and
 * styles the buttons once, because the default tab value raises no callback.
 */
using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Maui.Features.Archive.Enums;

namespace TormeVan.Maui.Features.Archive.Controls;

/// <summary>
/// The weights archive tabs: fields, trucks and bins; pressing one runs its command, and the current
/// tab is shown bold.
/// </summary>
public class WeightsTabHeader : ContentView
{
    /// <summary>
    /// The command becomes the button's own Command, so the button runs it and follows its
    /// CanExecute. Until a command is bound, pressing that tab does nothing.
    /// </summary>
    public static readonly BindableProperty FieldsPressedProperty = BindableProperty.Create(nameof(FieldsPressed), typeof(ICommand), typeof(WeightsTabHeader), null, propertyChanged: (b, o, n) => ((WeightsTabHeader)b)._fields.Command = (ICommand)n);
    public static readonly BindableProperty TrucksPressedProperty = BindableProperty.Create(nameof(TrucksPressed), typeof(ICommand), typeof(WeightsTabHeader), null, propertyChanged: (b, o, n) => ((WeightsTabHeader)b)._trucks.Command = (ICommand)n);
    public static readonly BindableProperty BinsPressedProperty = BindableProperty.Create(nameof(BinsPressed), typeof(ICommand), typeof(WeightsTabHeader), null, propertyChanged: (b, o, n) => ((WeightsTabHeader)b)._bins.Command = (ICommand)n);
    /// <summary>
    /// The default is Fields. The callback runs only when the value actually changes, so setting
    /// the tab that is already current does not restyle anything.
    /// </summary>
    public static readonly BindableProperty CurrentTabProperty = BindableProperty.Create(nameof(CurrentTab), typeof(WeightsArchiveTabEnum), typeof(WeightsTabHeader), WeightsArchiveTabEnum.Fields, propertyChanged: (b, o, n) => ((WeightsTabHeader)b).UpdateTabs());

    private readonly Button _fields = new() { Text = ResourceStrings.Fields };
    private readonly Button _trucks = new() { Text = ResourceStrings.Trucks };
    private readonly Button _bins = new() { Text = ResourceStrings.Bins };

    public WeightsTabHeader()
    {
        // Three star columns split the width evenly, so each tab takes a third whatever the length
        // of its label.
        var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) } };
        grid.Add(_fields, 0);
        grid.Add(_trucks, 1);
        grid.Add(_bins, 2);
        Content = grid;
        // MAUI does not run the CurrentTab callback for the default value, so this call is what
        // makes Fields bold at start-up.
        UpdateTabs();
    }

    public ICommand FieldsPressed { get => (ICommand)GetValue(FieldsPressedProperty); set => SetValue(FieldsPressedProperty, value); }
    public ICommand TrucksPressed { get => (ICommand)GetValue(TrucksPressedProperty); set => SetValue(TrucksPressedProperty, value); }
    public ICommand BinsPressed { get => (ICommand)GetValue(BinsPressedProperty); set => SetValue(BinsPressedProperty, value); }
    public WeightsArchiveTabEnum CurrentTab { get => (WeightsArchiveTabEnum)GetValue(CurrentTabProperty); set => SetValue(CurrentTabProperty, value); }

    private void UpdateTabs()
    {
        // Each button is compared on its own, so a defined value bolds exactly one tab. Any other
        // value leaves all three plain.
        _fields.FontAttributes = CurrentTab == WeightsArchiveTabEnum.Fields ? FontAttributes.Bold : FontAttributes.None;
        _trucks.FontAttributes = CurrentTab == WeightsArchiveTabEnum.Trucks ? FontAttributes.Bold : FontAttributes.None;
        _bins.FontAttributes = CurrentTab == WeightsArchiveTabEnum.Bins ? FontAttributes.Bold : FontAttributes.None;
    }
}
