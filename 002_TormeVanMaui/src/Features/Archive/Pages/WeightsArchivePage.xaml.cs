/*
 * Builds the weights archive page entirely in code: three item templates (fields, trucks, bins)
 * are registered in the page resources, a WeightsTemplateSelector is wired to them, and a grid
 * holds a header, tab header, sort control and list, all bound to WeightsArchivePageViewModel.
 * Each list row binds its values to the item it shows. For unit settings it binds to the page's
 * view model, found through FindAncestorBindingContext. Resource lookups check the page resources
 * first and then the application resources. FindTemplateResource throws when a key is missing,
 * while FindStaticResource and FindResource return null.
 */
using System.Collections.Generic;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Features.Archive.Controls;
using TormeVan.Maui.Features.Archive.Pages;
using TormeVan.Maui.Features.Archive.TemplateSelectors;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.Archive.Pages
{

    public partial class WeightsArchivePage : BasePage
    {
        public WeightsArchivePage(WeightsArchivePageViewModel vm) : base(vm, "")
        {
            // Builds the layout in code first, so the bindings exist before a data
            // source is set.
            InitializeComponent();
            BindingContext = vm;
        }

        /// <summary>
        /// Order matters here: the templates must be in Resources before the selector reads them
        /// back, and the selector must be added before the list looks it up. The four star rows
        /// split the height as 1.15 : 0.9 : 0.75 : 10, so with a total of 12.8 the list gets about
        /// 78 percent of the page.
        /// </summary>
        private void InitializeComponent()
        {
            var fieldWeightTemplate = CreateFieldTemplate();
            Resources.Add("FieldWeightTemplate", fieldWeightTemplate);

            var truckWeightTemplate = CreateTruckTotalTemplate();
            Resources.Add("TruckWeightTemplate", truckWeightTemplate);

            var binWeightTemplate = CreateBinTemplate();
            Resources.Add("BinWeightTemplate", binWeightTemplate);

            var weightsTemplateSelector = new WeightsTemplateSelector();
            weightsTemplateSelector.WeightsByFieldsTemplate = (DataTemplate)FindStaticResource("FieldWeightTemplate");
            weightsTemplateSelector.WeightsByTrucksTemplate = (DataTemplate)FindStaticResource("TruckWeightTemplate");
            weightsTemplateSelector.WeightsByBinsTemplate = (DataTemplate)FindStaticResource("BinWeightTemplate");
            Resources.Add("WeightsTemplateSelector", weightsTemplateSelector);

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(1.15, GridUnitType.Star)),
                    new RowDefinition(new GridLength(0.9, GridUnitType.Star)),
                    new RowDefinition(new GridLength(0.75, GridUnitType.Star)),
                    new RowDefinition(new GridLength(10d, GridUnitType.Star)))
            };

            var headerBackground = new BoxView();
            Grid.SetRow(headerBackground, 0);
            headerBackground.SetValue(BoxView.ColorProperty, FindStaticResource("Primary"));
            grid.Children.Add(headerBackground);

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 0);
            titleLabel.SetValue(Label.TextProperty, ResourceStrings.Archive);
            titleLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
            titleLabel.SetValue(Label.TextColorProperty, FindStaticResource("SmokeWhite"));
            titleLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("TitleLabelStyle"));
            grid.Children.Add(titleLabel);

            var filterButton = new FontIconButton();
            Grid.SetRow(filterButton, 0);
            filterButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            filterButton.SetValue(FontIconButton.IconColorProperty, Colors.White);
            filterButton.SetValue(FontIconButton.BackgroundColorValueProperty, FindStaticResource("Primary"));
            filterButton.SetBinding(FontIconButton.ButtonCommandProperty, nameof(WeightsArchivePageViewModel.NavigateToFilterPageCommand));
            filterButton.SetValue(FontIconButton.IconSourceProperty, "\uF0B0");
            grid.Children.Add(filterButton);

            var tabHeader = new WeightsTabHeader();
            Grid.SetRow(tabHeader, 1);
            tabHeader.SetBinding(WeightsTabHeader.FieldsPressedProperty, nameof(WeightsArchivePageViewModel.FieldsTabSelectedCommand));
            tabHeader.SetBinding(WeightsTabHeader.TrucksPressedProperty, nameof(WeightsArchivePageViewModel.TrucksTabSelectedCommand));
            tabHeader.SetBinding(WeightsTabHeader.BinsPressedProperty, nameof(WeightsArchivePageViewModel.BinsTabSelectedCommand));
            tabHeader.SetBinding(WeightsTabHeader.CurrentTabProperty, nameof(WeightsArchivePageViewModel.CurrentTab));
            grid.Children.Add(tabHeader);

            var sortControl = new SortControl();
            Grid.SetRow(sortControl, 2);
            sortControl.SetBinding(SortControl.SortChangedCommandProperty, nameof(WeightsArchivePageViewModel.ApplySortPressedCommand));
            sortControl.SetBinding(SortControl.SortFiltersProperty, nameof(WeightsArchivePageViewModel.CurrentSortOptions));
            sortControl.SetBinding(SortControl.SelectedFilterProperty, nameof(WeightsArchivePageViewModel.CurrentSortFilter));
            sortControl.SetBinding(SortControl.SortDirectionProperty, nameof(WeightsArchivePageViewModel.CurrentSortDirection));
            sortControl.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("Gray100"));
            grid.Children.Add(sortControl);

            var weightsList = new CollectionView();
            Grid.SetRow(weightsList, 3);
            weightsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(WeightsArchivePageViewModel.CurrentList));
            weightsList.SetValue(ItemsView.ItemTemplateProperty, FindStaticResource("WeightsTemplateSelector"));
            weightsList.SetValue(ItemsView.EmptyViewProperty, "No Items");
            grid.Children.Add(weightsList);

            Content = grid;
        }

        /// <summary>
        /// Used by the page layout and the truck template; a missing key yields null, which
        /// SetValue then applies as the property value.
        /// </summary>
        private object FindStaticResource(string key)
        {
            // Page-level resources win over application resources with the same key, so the
            // templates and selector added in InitializeComponent are found here.
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Application.Current can be null outside a running app, so it is checked before its
            // resources are read.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// DataTemplate calls CreateFieldItem each time the list needs a new row view, so each
        /// field row gets its own grid.
        /// </summary>
        private DataTemplate CreateFieldTemplate() => new DataTemplate(CreateFieldItem);

        private Grid CreateFieldItem()
        {
            // Read for each created row; a phone gets padding 4 and fonts 17/14, any other idiom 8
            // and 22/17.
            bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

            // Star column for the names and Auto column for the values, so the values take their
            // natural width and the names fill the rest; the second row is a fixed 1-unit line for
            // the divider.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1.0))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            // The stack of names sits in row 0, column 0 by default, because no row or column is
            // set on it.
            var namesLayout = new StackLayout
            {
                Padding = new Thickness(isPhone ? 4 : 8)
            };

            var nameLabel = new Label
            {
                FontSize = isPhone ? 17 : 22,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Field.Name)));
            nameLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryText"));
            namesLayout.Children.Add(nameLabel);

            var clientLabel = new Label
            {
                FontSize = isPhone ? 14 : 17
            };
            // A nested path from the field item through its farm to that farm's client name.
            clientLabel.SetBinding(Label.TextProperty, new Binding("ParentFarm.ParentClient.Name"));
            clientLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryText"));
            namesLayout.Children.Add(clientLabel);

            var farmLabel = new Label
            {
                FontSize = isPhone ? 14 : 17
            };
            farmLabel.SetBinding(Label.TextProperty, new Binding("ParentFarm.Name"));
            farmLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryText"));
            namesLayout.Children.Add(farmLabel);

            grid.Children.Add(namesLayout);

            var valuesLayout = new StackLayout
            {
                Padding = new Thickness(isPhone ? 4 : 8)
            };

            var accumulatedLabel = new ConvertingValueLabel();
            accumulatedLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindTemplateResource("AccumulatedValueListLabelStyle"));
            // The values come from the row's item, but the unit settings come from the nearest
            // ancestor whose BindingContext is a WeightsArchivePageViewModel, which is the page
            // because the constructor sets that as its BindingContext.
            accumulatedLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty, new Binding("UnitSettings.UnitType", source: CreateViewModelSource()));
            accumulatedLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
            accumulatedLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
            accumulatedLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
            valuesLayout.Children.Add(accumulatedLabel);

            // Gets the field's area in acres and the same weight and volume as the accumulated
            // label, plus the page's unit settings; the yield itself is worked out inside
            // YieldLabel.
            var yieldLabel = new YieldLabel();
            yieldLabel.SetValue(YieldLabel.LabelStyleProperty, FindTemplateResource("YieldDetailStyle"));
            yieldLabel.SetBinding(YieldLabel.ValueAcreProperty, new Binding("Area.Acres"));
            yieldLabel.SetBinding(YieldLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
            yieldLabel.SetBinding(YieldLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
            yieldLabel.SetBinding(YieldLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
            valuesLayout.Children.Add(yieldLabel);

            // Only the column is set, so the values stay in row 0 beside the names.
            Grid.SetColumn(valuesLayout, 1);
            grid.Children.Add(valuesLayout);

            var divider = new BoxView();
            divider.SetValue(Grid.RowProperty, 1);
            divider.SetValue(Grid.ColumnProperty, 0);
            // Spanning both columns makes the divider run the full row width under the names and
            // the values.
            divider.SetValue(Grid.ColumnSpanProperty, 2);
            divider.SetValue(VisualElement.StyleProperty, FindTemplateResource("RowDivider"));
            grid.Children.Add(divider);

            return grid;
        }

        /// <summary>
        /// Each call makes a new source object, so every binding gets its own instance;
        /// ViewModelSource below builds the same thing.
        /// </summary>
        private static RelativeBindingSource CreateViewModelSource() =>
            new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel));

        /// <summary>
        /// Used only by the field template; unlike the other two lookups, a missing key fails at
        /// once with the key in the message instead of giving null.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// Truck rows show only a name and one total, so the layout is flatter than the field row:
        /// both labels sit straight in the grid and are centred vertically.
        /// </summary>
        private DataTemplate CreateTruckTotalTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(new GridLength(1))
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };

                var nameLabel = new Label
                {
                    Padding = new Thickness(ByIdiom(4, 8)),
                    FontSize = ByIdiom(17, 22),
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetValue(Label.TextColorProperty, FindStaticResource("PrimaryText"));
                grid.Children.Add(nameLabel);

                var totalLabel = new ConvertingValueLabel
                {
                    Padding = new Thickness(ByIdiom(4, 8))
                };
                Grid.SetColumn(totalLabel, 1);
                totalLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindStaticResource("AccumulatedValueListLabelStyle"));
                // The units come from the page's view model as in the field row, while the kg and
                // bushel totals come from the truck item.
                totalLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty,
                    new Binding("UnitSettings.UnitType", source: ViewModelSource()));
                totalLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, "TotalAccumulatedWeightKg");
                totalLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, "TotalAccumulatedVolumeBushels");
                totalLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty,
                    new Binding("UnitSettings", source: ViewModelSource()));
                grid.Children.Add(totalLabel);

                var divider = new BoxView();
                Grid.SetRow(divider, 1);
                Grid.SetColumn(divider, 0);
                Grid.SetColumnSpan(divider, 2);
                divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
                grid.Children.Add(divider);

                return grid;
            });
        }

        private static RelativeBindingSource ViewModelSource()
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel));
        }

        /// <summary>
        /// Picks the value for the device type, for example ByIdiom(17, 22) gives 17 on a phone and
        /// 22 on a tablet or desktop.
        /// </summary>
        private static double ByIdiom(double phone, double other)
        {
            return DeviceInfo.Idiom == DeviceIdiom.Phone ? phone : other;
        }

        private DataTemplate CreateBinTemplate()
        {
            return new DataTemplate(() =>
            {
                // Computed once for each created row, as in the field template.
                bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(new GridLength(1d))
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };

                var nameLabel = new Label
                {
                    Padding = new Thickness(isPhone ? 4 : 8),
                    FontSize = isPhone ? 17 : 22,
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(nameLabel, 0);
                // The path is taken from Bin's members, so renaming those properties keeps these
                // bindings in step.
                nameLabel.SetBinding(Label.TextProperty, nameof(Bin.Name));
                nameLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
                grid.Children.Add(nameLabel);

                var valueLabel = new ConvertingValueLabel
                {
                    Padding = new Thickness(isPhone ? 4 : 8)
                };
                Grid.SetColumn(valueLabel, 1);
                valueLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindResource("AccumulatedValueListLabelStyle"));
                // The ancestor source is built inline here rather than through ViewModelSource,
                // but it resolves the page's view model the same way.
                valueLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty,
                    new Binding("UnitSettings.UnitType", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel))));
                valueLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, nameof(Bin.AccumulatedWeightKg));
                valueLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, nameof(Bin.AccumulatedVolumeBushels));
                valueLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty,
                    new Binding("UnitSettings", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel))));
                grid.Children.Add(valueLabel);

                var divider = new BoxView();
                Grid.SetRow(divider, 1);
                Grid.SetColumn(divider, 0);
                Grid.SetColumnSpan(divider, 2);
                divider.SetValue(VisualElement.StyleProperty, FindResource("RowDivider"));
                grid.Children.Add(divider);

                return grid;
            });
        }

        /// <summary>
        /// Same lookup order and null result as FindStaticResource; it is used by the bin template.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
