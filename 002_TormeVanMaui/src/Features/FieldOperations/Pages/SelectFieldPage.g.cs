namespace TormeVan.Maui.Features.FieldOperations.Pages
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using TormeVan.Maui.UI.Controls.Shared;

    public partial class SelectFieldPage : global::TormeVan.Maui.Utils.Mvvm.BasePage
    {
        private sealed partial class FieldRowTemplate
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                RowDefinitionCollection rows = new OnIdiom<RowDefinitionCollection>
                {
                    Phone = new RowDefinitionCollection(new RowDefinition(new GridLength(60D)), new RowDefinition(new GridLength(1D))),
                    Default = new RowDefinitionCollection(new RowDefinition(new GridLength(90D)), new RowDefinition(new GridLength(1D)))
                };
                grid.SetValue(Grid.RowDefinitionsProperty, rows);
                grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(new GridLength(72D)),
                    new ColumnDefinition(new GridLength(72D))));

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, AncestorBinding("RowTappedCommand"));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                var commonStates = new VisualStateGroup();
                commonStates.Name = "CommonStates";
                var normal = new VisualState();
                normal.Name = "Normal";
                commonStates.States.Add(normal);
                var selected = new VisualState();
                selected.Name = "Selected";
                var setter = new Setter();
                setter.Property = VisualElement.BackgroundColorProperty;
                setter.Value = Resource("PrimaryLight");
                selected.Setters.Add(setter);
                commonStates.States.Add(selected);
                VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

                var nameLabel = new Label();
                nameLabel.SetValue(Grid.RowProperty, 0);
                nameLabel.SetValue(Grid.ColumnProperty, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                Thickness nameMargin = new OnIdiom<Thickness> { Phone = new Thickness(4D, 0D), Default = new Thickness(10D, 0D) };
                nameLabel.SetValue(View.MarginProperty, nameMargin);
                double nameFontSize = new OnIdiom<double> { Phone = 17D, Default = 24D };
                nameLabel.SetValue(Label.FontSizeProperty, nameFontSize);
                nameLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                nameLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                nameLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                nameLabel.SetValue(Label.TextColorProperty, Resource("PrimaryText"));
                nameLabel.SetValue(Label.MaxLinesProperty, 2);
                nameLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                grid.Children.Add(nameLabel);

                var accumulatedLabel = new ConvertingValueLabel();
                accumulatedLabel.SetValue(Grid.ColumnProperty, 1);
                accumulatedLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                accumulatedLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                accumulatedLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 12D));
                accumulatedLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, Resource("AccumulatedValueListLabelStyle"));
                accumulatedLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty, AncestorBinding("UnitSettings.UnitType"));
                accumulatedLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
                accumulatedLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
                accumulatedLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty, AncestorBinding("UnitSettings"));
                accumulatedLabel.SetValue(ConvertingValueLabel.ShowUnitsProperty, true);
                accumulatedLabel.SetValue(ConvertingValueLabel.ApplyRoundingProperty, true);
                grid.Children.Add(accumulatedLabel);

                var yieldLabel = new YieldLabel();
                yieldLabel.SetValue(Grid.ColumnProperty, 1);
                yieldLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                yieldLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
                yieldLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 4D));
                yieldLabel.SetValue(YieldLabel.LabelStyleProperty, Resource("YieldDetailStyle"));
                yieldLabel.SetBinding(YieldLabel.ValueAcreProperty, new Binding("Area.Acres"));
                yieldLabel.SetBinding(YieldLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
                yieldLabel.SetBinding(YieldLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
                yieldLabel.SetBinding(YieldLabel.UnitSettingsProperty, AncestorBinding("UnitSettings"));
                grid.Children.Add(yieldLabel);

                var unloadsButton = new FontIconButton();
                unloadsButton.SetValue(Grid.RowProperty, 0);
                unloadsButton.SetValue(Grid.RowSpanProperty, 2);
                unloadsButton.SetValue(Grid.ColumnProperty, 2);
                unloadsButton.SetValue(FontIconButton.IconSourceProperty, "\uF03A");
                unloadsButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
                unloadsButton.SetBinding(FontIconButton.ButtonCommandProperty, AncestorBinding("ViewUnloadsCommand"));
                unloadsButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
                unloadsButton.SetBinding(VisualElement.IsVisibleProperty, AncestorBinding("AllowEditing"));
                grid.Children.Add(unloadsButton);

                var editButton = new FontIconButton();
                editButton.SetValue(Grid.RowProperty, 0);
                editButton.SetValue(Grid.RowSpanProperty, 2);
                editButton.SetValue(Grid.ColumnProperty, 3);
                editButton.SetValue(FontIconButton.IconSourceProperty, "\uF304");
                editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
                editButton.SetBinding(FontIconButton.ButtonCommandProperty, AncestorBinding("EditFieldCommand"));
                editButton.SetBinding(VisualElement.IsVisibleProperty, AncestorBinding("AllowEditing"));
                editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
                grid.Children.Add(editButton);

                var separator = new BoxView();
                separator.SetValue(Grid.RowProperty, 2);
                separator.SetValue(Grid.ColumnProperty, 0);
                separator.SetValue(Grid.ColumnSpanProperty, 5);
                separator.SetValue(VisualElement.BackgroundColorProperty, Resource("Gray500"));
                grid.Children.Add(separator);

                return grid;
            }

            private static Binding AncestorBinding(string path)
            {
                return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel)));
            }

            private static object Resource(string key)
            {
                return Application.Current.Resources[key];
            }
        }
    }
}
