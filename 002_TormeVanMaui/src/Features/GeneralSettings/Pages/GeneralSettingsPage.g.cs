using System.Collections.Generic;
using TormeVan.Core.DataModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TormeVan.Maui.Features.GeneralSettings.Pages
{
    public partial class GeneralSettingsPage : TormeVan.Maui.Utils.Mvvm.BasePage
    {
        private DataTemplate CreateProductSettingTemplate()
        {
            return new DataTemplate(() =>
            {
                bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
                double fontSize = isPhone ? 17d : 22d;

                var grid = new Grid
                {
                    HeightRequest = isPhone ? 50d : 70d,
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(new GridLength(1d)),
                    },
                };

                var titleSpan = new Span { FontSize = fontSize };
                titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));
                titleSpan.SetValue(Span.TextColorProperty, FindStaticResource("PrimaryText"));

                var lineBreakSpan = new Span { Text = "\n", FontSize = fontSize };

                var detailSpan = new Span { FontSize = fontSize };
                detailSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Detail));
                detailSpan.SetValue(Span.TextColorProperty, FindStaticResource("Gray600"));

                var formattedText = new FormattedString();
                formattedText.Spans.Add(titleSpan);
                formattedText.Spans.Add(lineBreakSpan);
                formattedText.Spans.Add(detailSpan);

                var label = new Label
                {
                    InputTransparent = true,
                    Margin = new Thickness(10d, 0d),
                    FormattedText = formattedText,
                };
                Grid.SetRow(label, 0);
                grid.Children.Add(label);

                var divider = new BoxView();
                Grid.SetRow(divider, 1);
                divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
                grid.Children.Add(divider);

                return new ViewCell { View = grid };
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
