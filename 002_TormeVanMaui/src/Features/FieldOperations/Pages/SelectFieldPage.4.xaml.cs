using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using TormeVan.Maui.UI.Controls.Shared;

namespace TormeVan.Maui.Features.FieldOperations.Pages
{
    public partial class SelectFieldPage : global::TormeVan.Maui.Utils.Mvvm.BasePage
    {
        private sealed partial class ClientItemTemplate
        {
            internal object LoadDataTemplate()
            {
                bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

                // The first row holds the content (50 on phones, 90 elsewhere) and the second row
                // is 1 unit high. The fixed 72-wide column reserves room for the edit button, and
                // the name takes the rest.
                var grid = new Grid
                {
                    RowDefinitions = isPhone
                        ? new RowDefinitionCollection(new RowDefinition(new GridLength(50)), new RowDefinition(new GridLength(1)))
                        : new RowDefinitionCollection(new RowDefinition(new GridLength(90)), new RowDefinition(new GridLength(1))),
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(new GridLength(72)))
                };

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("RowTappedCommand", source: ViewModelSource()));
                // "." passes the tapped client object itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                // The "Normal" state is needed so the background is cleared again when the row is
                // deselected. Without it, the "Selected" setter would stay applied.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindResource("PrimaryLight")
                });
                commonStates.States.Add(selectedState);
                VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.Margin = isPhone ? new Thickness(4, 0) : new Thickness(10, 0);
                nameLabel.FontSize = isPhone ? 17 : 24;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                nameLabel.FontAttributes = FontAttributes.Bold;
                nameLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
                // One line with tail truncation keeps long names from growing the fixed-height
                // row.
                nameLabel.MaxLines = 1;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                grid.Children.Add(nameLabel);

                var editButton = new FontIconButton();
                Grid.SetRow(editButton, 0);
                // Spanning both rows keeps the button's tap area the full height of the item.
                Grid.SetRowSpan(editButton, 2);
                Grid.SetColumn(editButton, 1);
                editButton.SetValue(FontIconButton.IconSourceProperty, "\uf304");
                editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
                editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditClientCommand", source: ViewModelSource()));
                // The button is hidden rather than removed, so the column width stays the same
                // either way.
                editButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowEditing", source: ViewModelSource()));
                editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
                grid.Children.Add(editButton);

                var separator = new BoxView();
                Grid.SetRow(separator, 2);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 4);
                separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("Gray500"));
                grid.Children.Add(separator);

                return grid;
            }

            /// <summary>
            /// Commands and AllowEditing live on the page's view model, not on the client item. The
            /// item's BindingContext is the client itself, so the binding walks up to the nearest
            /// ancestor whose BindingContext is a SelectFieldPageViewModel.
            /// </summary>
            private static RelativeBindingSource ViewModelSource() =>
                new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel));

            /// <summary>
            /// Returns null when there is no running Application or the key is missing, so the
            /// setter or property then receives null instead of throwing.
            /// </summary>
            private static object FindResource(string key) =>
                Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }
    }
}
