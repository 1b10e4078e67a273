using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageIos : BasePage
{
    private object LoadDataTemplate()
    {
        // The second row is one unit high and holds only the divider.
        Grid grid = new Grid()
        {
            HeightRequest = DeviceInfo.Idiom == DeviceIdiom.Phone ? 50 : 70,
            RowDefinitions =
            {
                new RowDefinition() { Height = GridLength.Star },
                new RowDefinition() { Height = new GridLength(1)}
            }
        };

        grid.Add(new Label()
        {
            Text = ResourceStrings.ICloudStopLoginNotification,
            FontSize = DeviceInfo.Idiom == DeviceIdiom.Phone ? 17 : 22,
            Margin = new Thickness(10, 0),
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color)Application.Current.Resources["PrimaryText"]
        }, 0, 0);

        Switch toggle = new Switch
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(10, 0)
        };
        // The switch binds to the ancestor whose BindingContext is a GeneralSettingsPageViewModel
        // rather than to the row's own context, so the path must match that view model's property
        // name.
        toggle.SetBinding(Switch.IsToggledProperty,
                          new Binding("ICloudStopLoginNotification",
                                      source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext,
                                      typeof(GeneralSettingsPageViewModel))));
        // The label and switch share cell 0,0; End alignment keeps the switch at the right edge
        // over the label.
        grid.Add(toggle, 0, 0);


        grid.Add(new BoxView()
        {
            Style = (Style)Application.Current.Resources["RowDivider"]
        }, 0, 1);

        return grid;
    }
}
