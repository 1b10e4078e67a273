using System.Collections.Generic;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageIos : BasePage
{
    private object LoadSteerLockTemplate()
    {
        // Row 0 takes the remaining height; row 1 is a fixed 1-unit strip that holds only the
        // divider.
        var layout = new Grid
        {
            HeightRequest = new OnIdiom<double> { Phone = 50, Default = 70 },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1))
            }
        };

        var titleLabel = new Label
        {
            Margin = new Thickness(10, 0),
            VerticalOptions = LayoutOptions.Center,
            FontSize = new OnIdiom<double> { Phone = 17, Default = 22 }
        };
        Grid.SetRow(titleLabel, 0);
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(ProductSettingItem.Title)));
        titleLabel.SetValue(Label.TextColorProperty, FindStaticResource("PrimaryText"));
        layout.Children.Add(titleLabel);

        // Shares row 0 with the title; End alignment keeps it on the right.
        var steerLockSwitch = new Switch
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(10, 0)
        };
        Grid.SetRow(steerLockSwitch, 0);
        // Binds to the page's view model, not the row's ProductSettingItem, so every row using
        // this template reads the same VisibleSteerLockControl value.
        steerLockSwitch.SetBinding(
            Switch.IsToggledProperty,
            new Binding(
                "VisibleSteerLockControl",
                source: new RelativeBindingSource(
                    RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(GeneralSettingsPageViewModel))));
        layout.Children.Add(steerLockSwitch);

        var divider = new BoxView();
        Grid.SetRow(divider, 1);
        divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
        layout.Children.Add(divider);

        return layout;
    }

    /// <summary>
    /// Page resources win over application resources. A key found in neither throws.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
