namespace Velmezo.SD7.App.Maui.Features.Presets.Pages;

using Velmezo.SD7.App.Maui.Features.Presets.ViewModels;
using Velmezo.SD7.App.Maui.Features;
using Velmezo.SD7.App.Maui.Features.Presets.Models;
#if ANDROID
using Velmezo.SD7.App.Maui.Platforms.Android.Services;
#endif
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

public partial class PresetsFormPage : BasePage
{
    /// <summary>
    /// View model comes from the constructor, so the page must be resolved through dependency
    /// injection.
    /// </summary>
    public PresetsFormPage(PresetsFormPageViewModel vm)
    {
        InitializeComponent();
        BuildContent();
        // Set after InitializeComponent so XAML bindings resolve against this view model.
        BindingContext = vm;
    }

    private void BuildContent()
    {
        var saveItem = new ToolbarItem { Text = "Save" };
        saveItem.SetBinding(MenuItem.CommandProperty, nameof(PresetsFormPageViewModel.SaveCommand));

        var deleteItem = new ToolbarItem { Text = "Delete" };
        deleteItem.SetBinding(MenuItem.CommandProperty, nameof(PresetsFormPageViewModel.DeleteCommand));
        // The Delete item is disabled through CanDelete rather than removed, so the toolbar keeps
        // the same two items whether or not deleting is allowed.
        deleteItem.SetBinding(MenuItem.IsEnabledProperty, nameof(PresetsFormPageViewModel.CanDelete));

        ToolbarItems.Add(saveItem);
        ToolbarItems.Add(deleteItem);

        // Tablets get the wide form, which lays each value row out horizontally; every other
        // idiom, including desktop, gets the stacked layout.
        Content = DeviceInfo.Idiom == DeviceIdiom.Tablet ? CreateForm(true) : CreateForm(false);
    }

    private static View CreateForm(bool wide)
    {
        var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 20 };
        title.SetBinding(Label.TextProperty, nameof(PresetsFormPageViewModel.PageTitle));

        var name = new Entry { Placeholder = "Name" };
        name.SetBinding(Entry.TextProperty, nameof(PresetsFormPageViewModel.Name), BindingMode.TwoWay);

        var button = new Picker { Title = "Button" };
        // TwoWay here lets the picker write its items back to ButtonOptions; the selected item
        // must be one of those options or the picker shows nothing selected.
        button.SetBinding(Picker.ItemsSourceProperty, nameof(PresetsFormPageViewModel.ButtonOptions), BindingMode.TwoWay);
        button.SetBinding(Picker.SelectedItemProperty, nameof(PresetsFormPageViewModel.Button), BindingMode.TwoWay);

        var layout = new VerticalStackLayout
        {
            Spacing = 12,
            Padding = 16,
            Children =
            {
                title,
                name,
                button,
                CreateValueRow(
                    "Down Pressure",
                    nameof(PresetsFormPageViewModel.DownPressure),
                    nameof(PresetsFormPageViewModel.EditDownPressureCommand),
                    nameof(PresetsFormPageViewModel.IncreaseDownPressureCommand),
                    nameof(PresetsFormPageViewModel.DecreaseDownPressureCommand),
                    wide),
                CreateValueRow(
                    "Pitch",
                    nameof(PresetsFormPageViewModel.Pitch),
                    nameof(PresetsFormPageViewModel.EditPitchCommand),
                    nameof(PresetsFormPageViewModel.IncreasePitchCommand),
                    nameof(PresetsFormPageViewModel.DecreasePitchCommand),
                    wide),
                CreateValueRow(
                    "Tine",
                    nameof(PresetsFormPageViewModel.Tine),
                    nameof(PresetsFormPageViewModel.EditTineCommand),
                    nameof(PresetsFormPageViewModel.IncreaseTineCommand),
                    nameof(PresetsFormPageViewModel.DecreaseTineCommand),
                    wide)
            }
        };

        // The form is wrapped in a scroll view because three value rows in the stacked layout can
        // be taller than a phone screen.
        return new ScrollView { Content = layout };
    }

    /// <summary>
    /// All paths are resolved against the page's binding context at runtime, so a misspelt path
    /// fails silently rather than at compile time.
    /// </summary>
    private static View CreateValueRow(string caption, string valuePath, string editCommandPath, string increaseCommandPath, string decreaseCommandPath, bool wide)
    {
        var header = new Label { Text = caption };

        var display = new Label { VerticalTextAlignment = TextAlignment.Center };
        // The label and the entry below bind to the same view-model path, so typing in the entry
        // updates this label as well, and the +/- and Edit commands change both.
        display.SetBinding(Label.TextProperty, valuePath);

        var input = new Entry { Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.Fill };
        input.SetBinding(Entry.TextProperty, valuePath, BindingMode.TwoWay);

        var edit = new Button { Text = "Edit" };
        edit.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, editCommandPath);

        var decrease = new Button { Text = "-" };
        decrease.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, decreaseCommandPath);

        var increase = new Button { Text = "+" };
        increase.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, increaseCommandPath);

        // In the wide layout the display, entry and buttons sit on one line; otherwise they stack,
        // with the buttons kept together on their own row.
        var controls = new StackLayout
        {
            Orientation = wide ? StackOrientation.Horizontal : StackOrientation.Vertical,
            Spacing = 8,
            Children =
            {
                display,
                input,
                new HorizontalStackLayout { Spacing = 8, Children = { decrease, edit, increase } }
            }
        };

        return new VerticalStackLayout { Spacing = 4, Children = { header, controls } };
    }
}
