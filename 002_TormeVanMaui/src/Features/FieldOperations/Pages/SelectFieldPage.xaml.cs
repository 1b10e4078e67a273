/*
 * Builds the field-selection screen in code: a tab header, a sort control with search and add
 * buttons, a divider, and a list whose rows use one of three item templates chosen by a template
 * selector. Every page-level control binds by property name to SelectFieldPageViewModel, which the
 * constructor sets as the binding context. The row templates reach back to that same view model
 * through ancestor bindings for their tap, edit and unload commands and for the AllowEditing flag.
 * Colors and styles are looked up in resources when each row is built. Two private helpers write a
 * byte array to a user-chosen location with FileSaver and report the outcome in a toast.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Storage;
using TormeVan.Maui.Features.FieldOperations.TemplateSelectors;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace TormeVan.Maui.Features.FieldOperations.Pages
{
    public partial class SelectFieldPage : BasePage
    {
        /// <summary>
        /// The view model goes both to the base page, along with the page title, and to
        /// BindingContext, so every name-based binding below resolves against it.
        /// </summary>
        public SelectFieldPage(SelectFieldPageViewModel vm) : base(vm, "Select Field")
        {
            // The whole tree is built before a binding context exists. The name-based bindings
            // created here take effect once BindingContext is assigned on the next line.
            InitializeComponent();

            BindingContext = vm;
        }

        /// <summary>
        /// Registers the three row templates in the page's Resources, then the selector that reads
        /// them back by key. The selector must come after them, and the layout after the selector,
        /// because each indexer lookup throws on a missing key. The layout grid has rows of 1*, 1*,
        /// a fixed 1-unit divider and 8*, so the header and the sort row each get a tenth of the
        /// remaining height and the list gets eight tenths. Columns of 4*, 1* and 1* give the sort
        /// control four sixths of the width and each icon button one sixth.
        /// </summary>
        private void InitializeComponent()
        {
            Resources.Add("ClientsListItem", new DataTemplate(new ClientItemTemplate().LoadDataTemplate));
            Resources.Add("FarmsListItem", CreateFarmTemplate());
            Resources.Add("FieldsListItem", new DataTemplate(new FieldRowTemplate().LoadDataTemplate));
            Resources.Add("SelectFieldTemplateSelector", new SelectFieldPageTemplateSelector { FarmsTemplate = (DataTemplate)Resources["FarmsListItem"], ClientsTemplate = (DataTemplate)Resources["ClientsListItem"], FieldsTemplate = (DataTemplate)Resources["FieldsListItem"] });

            Content = new Grid
            {
                RowDefinitions = Rows.Define(Star, Star, 1, Stars(8)),
                ColumnDefinitions = Columns.Define(Stars(4), Star, Star),

                Children =
                {
                    new FieldsTabHeader()
                    .Row(0).Column(0).ColumnSpan(2)
                    .Bind(FieldsTabHeader.ClientsPressedProperty, nameof(SelectFieldPageViewModel.ClientsTabSelectedCommand))
                    .Bind(FieldsTabHeader.FarmsPressedProperty, nameof(SelectFieldPageViewModel.FarmsTabSelectedCommand))
                    .Bind(FieldsTabHeader.FieldsPressedProperty, nameof(SelectFieldPageViewModel.FieldsTabSelectedCommand))
                    .Bind(FieldsTabHeader.CurrentTabProperty, nameof(SelectFieldPageViewModel.CurrentTab)),

                    new SortControl()
                    .Row(1).Column(0)
                    .Bind(SortControl.SortChangedCommandProperty, nameof(SelectFieldPageViewModel.ApplySortPressedCommand))
                    .Bind(SortControl.SortFiltersProperty, nameof(SelectFieldPageViewModel.SortFilters))
                    .Bind(SortControl.SelectedFilterProperty, nameof(SelectFieldPageViewModel.CurrentSortFilter))
                    .Bind(SortControl.SortDirectionProperty,nameof(SelectFieldPageViewModel.CurrentSortDirection))
                    .BackgroundColor(Colors.White),

                    new FontIconButton 
                    {
                       IconSource = "\uF002",
                       BackgroundColorValue = Colors.Transparent,
                    }
                    .Row(1).Column(1)
                    .Bind(FontIconButton.ButtonCommandProperty, nameof(SelectFieldPageViewModel.SearchCommand))
                    .Bind(VisualElement.IsVisibleProperty, nameof(SelectFieldPageViewModel.AllowEditing)),

                    new FontIconButton 
                    {
                       IconSource = "\uF067",
                       BackgroundColorValue = Colors.Transparent,
                    }
                    .Row(1).Column(2)
                    .Bind(FontIconButton.ButtonCommandProperty, nameof(SelectFieldPageViewModel.AddCommand))
                    .Bind(VisualElement.IsVisibleProperty, nameof(SelectFieldPageViewModel.AllowEditing)),

                    new BoxView()
                    .Row(2).ColumnSpan(3)
                    .Color((Color)Application.Current!.Resources["PrimaryText"]),

                    new CollectionView()
                    {
                        EmptyView = "No Items",
                        SelectionMode = SelectionMode.Single, 
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 },
                    }
                     .Row(3).Column(0).ColumnSpan(3)
                     .ItemTemplate((DataTemplate)Resources["SelectFieldTemplateSelector"])
                     .Bind(ItemsView.ItemsSourceProperty, nameof(SelectFieldPageViewModel.CurrentList))
                     .Bind(SelectableItemsView.SelectedItemProperty, nameof(SelectFieldPageViewModel.SelectedItem))
                }
            };
        }

        /// <summary>
        /// Builds the farm row template. The factory lambda runs once for each row the list
        /// creates, so the idiom check and the resource lookups happen per row, not once per page.
        /// </summary>
        private DataTemplate CreateFarmTemplate()
        {
            return new DataTemplate(() =>
            {
                // Phone rows are 50 units tall with a 17-point name; other idioms get 90 units and
                // 24 points.
                var isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection(
                        new RowDefinition(isPhone ? 50d : 90d),
                        new RowDefinition(1d)),
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(72d))
                };

                // A tap anywhere on the row calls RowTappedCommand on the nearest ancestor whose
                // BindingContext is a SelectFieldPageViewModel. The row's own binding context is
                // the farm item, not the view model, so the "." binding passes that item as the
                // parameter.
                var rowTap = new TapGestureRecognizer();
                rowTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("RowTappedCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel))));
                rowTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(rowTap);

                // The CollectionView applies the Selected state to the row root when
                // SelectionMode.Single marks the item, so the row shows the PrimaryLight
                // background while selected and reverts in Normal.
                VisualStateManager.SetVisualStateGroups(grid, new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState { Name = "Normal" },
                            new VisualState
                            {
                                Name = "Selected",
                                Setters =
                                {
                                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("PrimaryLight") }
                                }
                            }
                        }
                    }
                });

                // One bold line bound to the item's Name, cut with an ellipsis at the end when it
                // does not fit column 0.
                var nameLabel = new Label
                {
                    Margin = isPhone ? new Thickness(4, 0) : new Thickness(10, 0),
                    FontSize = isPhone ? 17 : 24,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                // This is the page's instance FindResource, so page resources are searched before
                // application ones. A missing key yields null.
                nameLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
                grid.Children.Add(nameLabel);

                // The edit button sits in the fixed 72-unit column, spans both rows and passes the
                // farm item to EditFarmCommand. It is shown only while the view model's
                // AllowEditing is true.
                var editButton = new FontIconButton();
                Grid.SetRow(editButton, 0);
                Grid.SetRowSpan(editButton, 2);
                Grid.SetColumn(editButton, 1);
                editButton.SetValue(FontIconButton.IconSourceProperty, "\uF304");
                editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
                editButton.SetBinding(FontIconButton.ButtonCommandProperty,
                    new Binding("EditFarmCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel))));
                editButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("AllowEditing", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel))));
                editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
                grid.Children.Add(editButton);

                var separator = new BoxView();
                Grid.SetRow(separator, 2);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 4);
                separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("Gray500"));
                grid.Children.Add(separator);

                return grid;
            });
        }

        /// <summary>
        /// Looks up a key first in this page's Resources, then in the application's. It returns
        /// null when neither has the key or there is no current application, so a missing key
        /// raises no exception here.
        /// </summary>
        private object? FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
        }

        // File Saver
        private async Task<FileSaverResult?> InternalSaveToAnyFolderAsync(CancellationToken cancellationToken, byte[] data, string fileName)
        {
            // The memory stream is disposed when the method returns, which is after SaveAsync has
            // finished with it.
            using var stream = new MemoryStream();

            await stream.WriteAsync(data, cancellationToken);

            // FileSaver.Default lets the user choose the destination. The same cancellation token
            // is passed to both the write and the save.
            return await FileSaver.Default.SaveAsync(fileName, stream, cancellationToken);
        }

        /// <summary>
        /// Saves the bytes and reports the outcome in a toast. On success it shows the chosen file
        /// path; on failure it shows the message of the exception carried by the result.
        /// </summary>
        private async Task DoSaveToAnyFolderAsync(byte[] data, string fileName, CancellationToken cancellationToken)
        {
            var result = await InternalSaveToAnyFolderAsync(cancellationToken, data, fileName);

            if (result.IsSuccessful)
            {
                await Toast.Make($"The file was saved successfully to location: {result.FilePath}").Show();
            }
            else
            {
                await Toast.Make($"The file was not saved successfully with error: {result.Exception.Message}").Show();
            }
        }

        private sealed partial class ClientItemTemplate
        {
            /// <summary>
            /// Builds the client row with the same layout as the farm row: a 50- or 90-unit name
            /// row plus a 1-unit row, and a star column beside a 72-unit edit column. Here the edit
            /// button is bound to EditClientCommand.
            /// </summary>
            internal object LoadDataTemplate()
            {
                bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

                var grid = new Grid
                {
                    RowDefinitions = isPhone
                        ? new RowDefinitionCollection(new RowDefinition(new GridLength(50)), new RowDefinition(new GridLength(1)))
                        : new RowDefinitionCollection(new RowDefinition(new GridLength(90)), new RowDefinition(new GridLength(1))),
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(new GridLength(72)))
                };

                // As in the farm row, the view model found up the visual tree supplies
                // RowTappedCommand, and the client item itself is the parameter.
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("RowTappedCommand", source: ViewModelSource()));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindResource("PrimaryLight")
                });
                commonStates.States.Add(selectedState);
                // Adds the group to the grid's attached visual state group list rather than
                // assigning a new list.
                VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.Margin = isPhone ? new Thickness(4, 0) : new Thickness(10, 0);
                nameLabel.FontSize = isPhone ? 17 : 24;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                nameLabel.FontAttributes = FontAttributes.Bold;
                // Resolved through this class's own FindResource, which searches only application
                // resources, not the page's.
                nameLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
                nameLabel.MaxLines = 1;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                grid.Children.Add(nameLabel);

                var editButton = new FontIconButton();
                Grid.SetRow(editButton, 0);
                Grid.SetRowSpan(editButton, 2);
                Grid.SetColumn(editButton, 1);
                editButton.SetValue(FontIconButton.IconSourceProperty, "\uf304");
                editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
                editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditClientCommand", source: ViewModelSource()));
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
            /// Builds a new relative source on each call, so each binding gets its own instance
            /// that searches upward for an ancestor whose BindingContext is a
            /// SelectFieldPageViewModel.
            /// </summary>
            private static RelativeBindingSource ViewModelSource() =>
                new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel));

            /// <summary>
            /// Returns null when there is no current application or the key is absent from its
            /// resources.
            /// </summary>
            private static object FindResource(string key) =>
                Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }

        private sealed partial class FieldRowTemplate
        {
            /// <summary>
            /// Builds the field row with four columns: star for the name, auto for two stacked
            /// value labels, and two 72-unit icon columns for unloads and edit.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // OnIdiom converts implicitly to the value for the running device. Phones get a
                // 60-unit row and every other idiom 90, followed by the 1-unit divider row.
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
                // Phones get 4-unit side margins and 17-point text; other idioms get 10 and 24.
                // Unlike the farm and client rows, the name may wrap to two lines before it is
                // truncated.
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

                // Both value labels share column 1 of row 0. This one is centered with a 12-unit
                // bottom margin, and the yield label is bottom-aligned with a 4-unit margin, so
                // they stack inside the one cell. Weight and volume come from the field item,
                // while the unit type and settings come from the view model's UnitSettings; units
                // are shown and rounding is applied.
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
                // Yield receives the item's area in acres alongside the same weight and volume,
                // plus the view model's unit settings.
                yieldLabel.SetBinding(YieldLabel.ValueAcreProperty, new Binding("Area.Acres"));
                yieldLabel.SetBinding(YieldLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
                yieldLabel.SetBinding(YieldLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
                yieldLabel.SetBinding(YieldLabel.UnitSettingsProperty, AncestorBinding("UnitSettings"));
                grid.Children.Add(yieldLabel);

                // Sends the field item to ViewUnloadsCommand. Like the edit button, it is hidden
                // unless AllowEditing is true.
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

            /// <summary>
            /// Used for view-model bindings from inside a row. The path is resolved on the nearest
            /// ancestor whose BindingContext is a SelectFieldPageViewModel, not on the field item.
            /// </summary>
            private static Binding AncestorBinding(string path)
            {
                return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel)));
            }

            /// <summary>
            /// Uses the indexer on application resources, so a missing key throws instead of
            /// yielding null as the other lookup helpers do.
            /// </summary>
            private static object Resource(string key)
            {
                return Application.Current.Resources[key];
            }
        }
    }
}
