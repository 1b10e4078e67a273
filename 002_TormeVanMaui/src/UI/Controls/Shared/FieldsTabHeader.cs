/*
 * Each of three bindable command properties is copied into its own transparent button by a change
 * callback. CurrentTab's callback restyles all three buttons together. The constructor places the
 * buttons in three equal columns and styles them once, because the default tab raises no callback.
 * Unlike the weights tab header, the labels here are literal text, and the current tab also gets a
 * border.
 */
using System.Windows.Input;
using TormeVan.Maui.Features.FieldOperations.Enums;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// The Clients, Farms and Fields tabs: pressing a tab runs its command; the current tab is shown bold and framed.
/// </summary>
public class FieldsTabHeader : ContentView
{
    /// <summary>
    /// The command becomes the button's own Command, so the button runs it with no parameter and
    /// follows its CanExecute. With no command bound, the tab does nothing.
    /// </summary>
    public static readonly BindableProperty ClientsPressedProperty = BindableProperty.Create(nameof(ClientsPressed), typeof(ICommand), typeof(FieldsTabHeader),
        propertyChanged: (bindable, _, newValue) => ((FieldsTabHeader)bindable)._clients.Command = (ICommand)newValue);
    public static readonly BindableProperty FarmsPressedProperty = BindableProperty.Create(nameof(FarmsPressed), typeof(ICommand), typeof(FieldsTabHeader),
        propertyChanged: (bindable, _, newValue) => ((FieldsTabHeader)bindable)._farms.Command = (ICommand)newValue);
    public static readonly BindableProperty FieldsPressedProperty = BindableProperty.Create(nameof(FieldsPressed), typeof(ICommand), typeof(FieldsTabHeader),
        propertyChanged: (bindable, _, newValue) => ((FieldsTabHeader)bindable)._fields.Command = (ICommand)newValue);
    /// <summary>
    /// The default is Clients. The callback fires only on a real change, so setting the tab that is
    /// already current does not restyle anything.
    /// </summary>
    public static readonly BindableProperty CurrentTabProperty = BindableProperty.Create(nameof(CurrentTab), typeof(FieldsTabEnum), typeof(FieldsTabHeader), FieldsTabEnum.Clients,
        propertyChanged: (bindable, _, _) => ((FieldsTabHeader)bindable).UpdateTabs());

    private readonly Button _clients = new() { Text = "Clients", BackgroundColor = Colors.Transparent };
    private readonly Button _farms = new() { Text = "Farms", BackgroundColor = Colors.Transparent };
    private readonly Button _fields = new() { Text = "Fields", BackgroundColor = Colors.Transparent };

    public FieldsTabHeader()
    {
        var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) } };
        grid.Add(_clients, 0);
        grid.Add(_farms, 1);
        grid.Add(_fields, 2);
        Content = grid;
        // MAUI does not run the CurrentTab callback for the default value, so this call is what
        // makes Clients bold and framed at start-up.
        UpdateTabs();
    }

    public ICommand ClientsPressed { get => (ICommand)GetValue(ClientsPressedProperty); set => SetValue(ClientsPressedProperty, value); }
    public ICommand FarmsPressed { get => (ICommand)GetValue(FarmsPressedProperty); set => SetValue(FarmsPressedProperty, value); }
    public ICommand FieldsPressed { get => (ICommand)GetValue(FieldsPressedProperty); set => SetValue(FieldsPressedProperty, value); }
    public FieldsTabEnum CurrentTab { get => (FieldsTabEnum)GetValue(CurrentTabProperty); set => SetValue(CurrentTabProperty, value); }

    private void UpdateTabs()
    {
        // Each button is paired with its tab so that one comparison drives both the font and the
        // border. A new tab needs a pair here and a column in the constructor.
        foreach (var (button, tab) in new[] { (_clients, FieldsTabEnum.Clients), (_farms, FieldsTabEnum.Farms), (_fields, FieldsTabEnum.Fields) })
        {
            button.FontAttributes = tab == CurrentTab ? FontAttributes.Bold : FontAttributes.None;
            // Example: CurrentTab set to Farms makes _farms bold with a border width of 2, and
            // leaves the other two plain with a width of 0.
            button.BorderWidth = tab == CurrentTab ? 2 : 0;
        }
    }
}
