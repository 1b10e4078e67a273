using System.Collections.Generic;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPage : BasePage
{
    public GeneralSettingsPage(GeneralSettingsViewModel vm) : base(vm)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the row template for product settings: a title and a grey detail line in one label
    /// over a 1-unit divider. Each row's content comes from a ProductSettingItem binding context.
    /// </summary>
    private DataTemplate CreateProductSettingItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // Idiom is read each time the factory runs, so every row picks phone sizes (17 font,
            // 50 high) or larger-device sizes (22 font, 70 high).
            var isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
            var fontSize = isPhone ? 17d : 22d;

            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d))
                }
            };

            var titleSpan = new Span { FontSize = fontSize };
            titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));
            titleSpan.SetValue(Span.TextColorProperty, FindStaticResource("PrimaryText"));

            // The line break is a span of its own and uses the same font size, so the gap between
            // title and detail keeps to the row's scale.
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
                FormattedText = formattedText
            };
            Grid.SetRow(label, 0);
            // Binding IsEnabled on the label alone dims only the text when the setting is
            // disabled.
            label.SetBinding(VisualElement.IsEnabledProperty, nameof(ProductSettingItem.IsEnabled));
            grid.Children.Add(label);

            var divider = new BoxView();
            Grid.SetRow(divider, 1);
            divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
            grid.Children.Add(divider);

            return new ViewCell { View = grid };
        });
    }

    /// <summary>
    /// Looks in the page's resources first, then the application's, and throws if neither has the
    /// key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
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
