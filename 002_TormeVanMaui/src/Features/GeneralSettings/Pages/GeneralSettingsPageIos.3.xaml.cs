using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageIos : BasePage
{
    private DataTemplate CreateProductSettingItemTemplate()
    {
        // The factory runs once per realized row, so the idiom check and resources are resolved
        // per row, not once per page.
        return new DataTemplate(() =>
        {
            bool isPhone = DeviceInfo.Current.Idiom == DeviceIdiom.Phone;
            double fontSize = isPhone ? 17d : 22d;

            // Row 0 takes the remaining height and row 1 is exactly 1 unit for the divider; e.g. a
            // 50 unit phone row leaves 49 for the text.
            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d)))
            };

            var titleSpan = new Span
            {
                TextColor = FindResource("PrimaryText") as Color,
                FontSize = fontSize
            };
            titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));

            // A newline span splits title and detail onto two lines inside one label, so both
            // share the label's enabled state and margin.
            var separatorSpan = new Span
            {
                Text = "\n",
                FontSize = fontSize
            };

            var detailSpan = new Span
            {
                TextColor = FindResource("Gray600") as Color,
                FontSize = fontSize
            };
            detailSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Detail));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(titleSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(detailSpan);

            var label = new Label
            {
                InputTransparent = true,
                Margin = new Thickness(10d, 0d),
                FormattedText = formattedText
            };
            // Binding IsEnabled on the label lets the platform dim both spans together when the
            // setting is disabled.
            label.SetBinding(VisualElement.IsEnabledProperty, nameof(ProductSettingItem.IsEnabled));
            grid.Add(label, 0, 0);

            var divider = new BoxView
            {
                Style = FindResource("RowDivider") as Style
            };
            grid.Add(divider, 0, 1);

            return grid;
        });
    }

    /// <summary>
    /// Page resources win over application resources; a missing key gives null, so the color or
    /// style is simply left unset.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
        {
            return appValue;
        }

        return null;
    }
}
