namespace TormeVan.Maui.Features.GeneralSettings.Pages
{
    using TormeVan.Maui.Utils.Mvvm;
    using TormeVan.Core.DataModels;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Devices;

    /// <summary>
    /// General Settings Page for iOS.
    /// </summary>
    public partial class GeneralSettingsPageIos : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralSettingsPageIos"/> class.
        /// </summary>
        /// <param name="vm"><see cref="GeneralSettingsViewModel"/> view model for page.</param>
        public GeneralSettingsPageIos(GeneralSettingsViewModel vm)
            : base(vm)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the row shown for a single <see cref="ProductSettingItem"/>.
        /// </summary>
        /// <returns>The row view.</returns>
        private View CreateProductSettingItemView()
        {
            // Any idiom other than Phone, such as tablet or desktop, gets the larger sizes.
            bool isPhone = DeviceInfo.Current.Idiom == DeviceIdiom.Phone;
            double fontSize = isPhone ? 17d : 22d;

            // Row 1 is a fixed one-unit divider and row 0 takes the rest. On a phone that leaves
            // 49 of the 50 units for the text.
            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d))),
            };

            var titleSpan = new Span { FontSize = fontSize };
            // Bindings resolve against the row's binding context, which is expected to be a
            // ProductSettingItem.
            titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));
            titleSpan.SetValue(Span.TextColorProperty, this.LookupResource("PrimaryText"));

            // The title and detail share one label. This newline span puts the detail on a second
            // line. It uses the same font size so that line's height matches the others.
            var lineBreakSpan = new Span { Text = "\n", FontSize = fontSize };

            var detailSpan = new Span { FontSize = fontSize };
            detailSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Detail));
            detailSpan.SetValue(Span.TextColorProperty, this.LookupResource("Gray600"));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(titleSpan);
            formattedText.Spans.Add(lineBreakSpan);
            formattedText.Spans.Add(detailSpan);

            // InputTransparent lets taps pass through the label to the row behind it.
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
            divider.SetValue(VisualElement.StyleProperty, this.LookupResource("RowDivider"));
            grid.Children.Add(divider);

            return grid;
        }

        /// <summary>
        /// Looks up a resource on the page first and then on the application.
        /// </summary>
        /// <param name="key">Resource key.</param>
        /// <returns>The resource, or null when none is found.</returns>
        private object LookupResource(string key)
        {
            // Page resources are checked first, so a page-level key overrides the application's.
            if (this.Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A missing key yields null, which leaves the text colour or divider style unset.
            return null;
        }
    }
}
