using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

using TormeVan.Core.DataModels;
using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageIos : BasePage
{
    /// <summary>
    /// Builds the row template for the product settings list; the factory runs once per realized
    /// row, so each row gets its own grid, spans and bindings.
    /// </summary>
    private DataTemplate CreateProductSettingItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // Idiom is read inside the factory, so phone rows are 50 high with 17-point text and
            // other idioms 70 high with 22-point text.
            bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
            double fontSize = isPhone ? 17d : 22d;

            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d))
                }
            };

            var titleSpan = new Span
            {
                TextColor = (Color)FindStaticResource("PrimaryText"),
                FontSize = fontSize
            };
            titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));

            // The newline span keeps title and detail in one label on two lines, and its font size
            // matches so the break spacing matches the text.
            var separatorSpan = new Span
            {
                Text = "\n",
                FontSize = fontSize
            };

            var detailSpan = new Span
            {
                TextColor = (Color)FindStaticResource("Gray600"),
                FontSize = fontSize
            };
            detailSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Detail));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(titleSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(detailSpan);

            // InputTransparent lets taps pass through the label to the row.
            var label = new Label
            {
                InputTransparent = true,
                Margin = new Thickness(10d, 0d),
                FormattedText = formattedText
            };
            Grid.SetRow(label, 0);
            grid.Children.Add(label);

            var divider = new BoxView
            {
                Style = (Style)FindStaticResource("RowDivider")
            };
            Grid.SetRow(divider, 1);
            grid.Children.Add(divider);

            return grid;
        });
    }

    /// <summary>
    /// Page resources take precedence over application resources; a missing key returns null, so
    /// the casts above yield a null color or style.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
