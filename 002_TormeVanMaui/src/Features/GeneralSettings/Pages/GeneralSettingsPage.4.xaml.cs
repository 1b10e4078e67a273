using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Views;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPage : BasePage
{
    ListView? _lastTappedListView;

    DataTemplate CreateProductSettingTemplate()
    {
        // The factory runs once per created cell, so each row gets its own spans, label and
        // divider.
        return new DataTemplate(() =>
        {
            var isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
            // Tablets and other non-phone idioms get the larger size; the 50/70 row heights below
            // are sized with it.
            var fontSize = isPhone ? 17d : 22d;

            var titleSpan = new Span
            {
                FontSize = fontSize
            };
            titleSpan.SetBinding(Span.TextProperty, static (ProductSettingItem item) => item.Title);
            titleSpan.SetValue(Span.TextColorProperty, GetResource("PrimaryText"));

            // The newline span puts the detail on its own line below the title inside a single
            // label.
            var separatorSpan = new Span
            {
                Text = "\n",
                FontSize = fontSize
            };

            var detailSpan = new Span
            {
                FontSize = fontSize
            };
            detailSpan.SetBinding(Span.TextProperty, static (ProductSettingItem item) => item.Detail);
            detailSpan.SetValue(Span.TextColorProperty, GetResource("Gray600"));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(titleSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(detailSpan);

            // InputTransparent lets taps pass through the label to the cell so row selection still
            // fires.
            var label = new Label
            {
                InputTransparent = true,
                Margin = new Thickness(10, 0),
                FormattedText = formattedText
            };
            Grid.SetRow(label, 0);

            var divider = new BoxView();
            Grid.SetRow(divider, 1);
            divider.SetValue(VisualElement.StyleProperty, GetResource("RowDivider"));

            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1))
                }
            };
            grid.Children.Add(label);
            grid.Children.Add(divider);

            return new ViewCell
            {
                View = grid
            };
        });
    }

    object? GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        // Falls back to application-level resources when the page has none for the key; yields
        // null when neither defines it or no application is running.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
