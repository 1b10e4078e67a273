/*
 * Builds the iOS general-settings page entirely in code. InitializeComponent creates one data
 * template per kind of setting row and hands them to a GeneralTemplateSelector kept in the page
 * resources. It then shows a single-selection CollectionView over the view model's
 * GeneralSettingsSource, with that selector as its item template. Each template factory runs per
 * created row, so the row's text binds to a setting item, while the switches reach past the item
 * to the page's GeneralSettingsPageViewModel through an ancestor binding context. Heights and font
 * sizes depend on the device idiom, and colors and styles come from page or application resources.
 */
using System;
using System.Collections.Generic;
using TormeVan.Common;
using TormeVan.Core.DataModels;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using TormeVan.Maui.Features.GeneralSettings.TemplateSelectors;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.GeneralSettings.Pages
{
	public partial class GeneralSettingsPageIos : BasePage
	{
		public GeneralSettingsPageIos(GeneralSettingsPageViewModel vm): base(vm, "General")
		{
			InitializeComponent();

			// The collection view's typed bindings resolve against this context, and the row
			// switches find it by searching up from each row.
			BindingContext = vm;
		}

		/// <summary>
		/// Each template is registered under a key and also given to the selector. Three keys get
		/// separate instances of the same product-setting layout, so they are distinct template
		/// objects that render alike. Templates wrap factories, so no row is built here.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			this.Resources = resources;

			var settingTemplate = CreateProductSettingItemTemplate();
			resources.Add("SettingTemplate", settingTemplate);
			var masterSettingTemplate = CreateProductSettingItemTemplate();
			resources.Add("MasterSettingTemplate", masterSettingTemplate);
			var binWarningTemplate = CreateProductSettingItemTemplate();
			resources.Add("BinWarningTemplate", binWarningTemplate);
			var steerLockTemplate = new DataTemplate(LoadSteerLockTemplate);
			resources.Add("SteerLockTemplate", steerLockTemplate);
			var unloadWeightAlarmsTemplate = new DataTemplate(() => CreateSwitchSettingRow(nameof(GeneralSettingsPageViewModel.UnloadWeightAlarms)));
			resources.Add("UnloadWeightAlarmsTemplate", unloadWeightAlarmsTemplate);
			var foldFailAlarmTemplate = new DataTemplate(() => CreateSwitchSettingRow(nameof(GeneralSettingsPageViewModel.FoldFailAlarm)));
			resources.Add("FoldFailAlarmTemplate", foldFailAlarmTemplate);
			var augerUnfoldedAlarmTemplate = new DataTemplate(() => CreateSwitchSettingRow(nameof(GeneralSettingsPageViewModel.AugerUnfoldedAlarm)));
			resources.Add("AugerUnfoldedAlarmTemplate", augerUnfoldedAlarmTemplate);
			var groupUnloadsByTruckloadTemplate = new DataTemplate(() => CreateSwitchSettingRow(nameof(GeneralSettingsPageViewModel.GroupUnloadsByTruckload)));
			resources.Add("GroupUnloadsByTruckloadTemplate", groupUnloadsByTruckloadTemplate);
			var truckSelectionClearsPrevTruckTemplate = new DataTemplate(() => CreateSwitchSettingRow(nameof(GeneralSettingsPageViewModel.TruckSelectionClearsPrevTruck)));
			resources.Add("TruckSelectionClearsPrevTruckTemplate", truckSelectionClearsPrevTruckTemplate);
			var visibleCartBalanceIndicatorTemplate = new DataTemplate(() => CreateSwitchSettingRow(nameof(GeneralSettingsPageViewModel.VisibleCartBalanceIndicator)));
			resources.Add("VisibleCartBalanceIndicatorTemplate", visibleCartBalanceIndicatorTemplate);
			var iCloudStopLoginNotificationTemplate = new DataTemplate(LoadDataTemplate);
			resources.Add("ICloudStopLoginNotificationTemplate", iCloudStopLoginNotificationTemplate);

			var generalTemplateSelector = new TemplateSelectors.GeneralTemplateSelector
			{
				SettingTemplate = settingTemplate,
				MasterSettingTemplate = masterSettingTemplate,
				UnloadWeightAlarmsTemplate = unloadWeightAlarmsTemplate,
				FoldFailAlarmTemplate = foldFailAlarmTemplate,
				AugerUnfoldedAlarmTemplate = augerUnfoldedAlarmTemplate,
				SteerLockTemplate = steerLockTemplate,
				GroupUnloadsByTruckloadTemplate = groupUnloadsByTruckloadTemplate,
				TruckSelectionClearsPrevTruckTemplate = truckSelectionClearsPrevTruckTemplate,
				BinWarningTemplate = binWarningTemplate,
				VisibleCartBalanceIndicatorTemplate = visibleCartBalanceIndicatorTemplate,
				ICloudStopLoginNotificationTemplate = iCloudStopLoginNotificationTemplate,
			};
			resources.Add("GeneralTemplateSelector", generalTemplateSelector);
			this.Resources = resources;

			var collectionView = new CollectionView();
			collectionView.SetBinding(ItemsView.ItemsSourceProperty, static (GeneralSettingsPageViewModel vm) => vm.GeneralSettingsSource);
			collectionView.SetBinding(SelectableItemsView.SelectedItemProperty, static (GeneralSettingsPageViewModel vm) => vm.SelectedSetting);
			collectionView.SelectionMode = SelectionMode.Single;
			collectionView.ItemTemplate = generalTemplateSelector;
			collectionView.EmptyView = "No Items";
			this.Content = collectionView;
		}

		/// <summary>
		/// Gives every switch and picker row the same 60-unit height, 20-unit horizontal padding
		/// and ProcessingPanels background. The background is a dynamic resource, so the row
		/// follows later changes to that key.
		/// </summary>
		private static FlexLayout CreateSettingRowLayout()
		{
			// A flex row: the direction, alignment and shrink values below are the flex layout's own.
			var row = new FlexLayout
			{
				Padding = new Thickness(20, 0),
				HeightRequest = 60,
			};
			row.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
			row.SetValue(FlexLayout.AlignItemsProperty, FlexAlignItems.Center);
			// SpaceBetween puts the label at the start of the row and the control at its end.
			row.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.SpaceBetween);
			row.SetDynamicResource(VisualElement.BackgroundColorProperty, "ProcessingPanels");
			return row;
		}

		/// <summary>
		/// Binds Text one way to the row item's Title. TailTruncation with Shrink 1 lets a long
		/// title shrink and end in an ellipsis instead of pushing the control out of the row.
		/// </summary>
		private static Label CreateSettingLabel()
		{
			var label = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
			};
			label.SetDynamicResource(Label.FontSizeProperty, "LargeLabelFontSize");
			label.SetDynamicResource(VisualElement.StyleProperty, "LabelText");
			label.SetValue(FlexLayout.ShrinkProperty, 1f);
			label.SetBinding(Label.TextProperty, new Binding(nameof(ProductSettingItem.Title), BindingMode.OneWay));
			return label;
		}

		/// <summary>
		/// The picker binds both ways, so a choice made in it is written back to
		/// CurrentCollectionItem.
		/// </summary>
		private static View CreatePickerSettingRow()
		{
			var row = CreateSettingRowLayout();
			row.Add(CreateSettingLabel());

			var picker = new Picker();
			picker.SetValue(FlexLayout.ShrinkProperty, 1f);
			// CollectionItems and CurrentCollectionItem are read from the row's own binding
			// context, the item, and not from the page view model.
			picker.SetBinding(Picker.ItemsSourceProperty, new Binding("CollectionItems", BindingMode.OneWay));
			picker.SetBinding(Picker.SelectedItemProperty, new Binding("CurrentCollectionItem", BindingMode.TwoWay));
			row.Add(picker);

			return row;
		}

		/// <summary>
		/// The switch templates use this factory, so those rows share one layout and differ only
		/// by the view model setting their switch shows.
		/// </summary>
		private static View CreateSwitchSettingRow(string propertyName)
		{
			var row = CreateSettingRowLayout();
			row.Add(CreateSettingLabel());

			// Unlike the label, which binds to the item, the switch reads from the nearest
			// ancestor whose binding context is a GeneralSettingsPageViewModel. So every row built
			// from one template shows the same page-level setting.
			var switchControl = new Switch();
			// No mode is given, so IsToggled uses its default binding mode, and flipping the
			// switch updates the view model's setting.
			switchControl.SetBinding(Switch.IsToggledProperty, new Binding(propertyName, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(GeneralSettingsPageViewModel))));
			row.Add(switchControl);

			return row;
		}

		private DataTemplate CreateProductSettingItemTemplate()
		{
			return new DataTemplate(() =>
			{
				// This is evaluated each time a row is created. On a tablet fontSize is 22 and the
				// grid 70 high, leaving 69 for the text row above the 1-unit divider row; a phone
				// gets 17 and 50.
				bool isPhone = DeviceInfo.Current.Idiom == DeviceIdiom.Phone;
				double fontSize = isPhone ? 17d : 22d;

				var grid = new Grid
				{
					HeightRequest = isPhone ? 50d : 70d,
					RowDefinitions = new RowDefinitionCollection(
						new RowDefinition(GridLength.Star),
						new RowDefinition(new GridLength(1d)))
				};

				// FindResource returns null for a missing key, and the as cast also gives null for
				// a value that is not a Color. In either case the span gets a null color instead
				// of an exception.
				var titleSpan = new Span
				{
					TextColor = FindResource("PrimaryText") as Color,
					FontSize = fontSize
				};
				titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));

				// The newline span puts Detail on a second line under Title inside one label.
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

				// InputTransparent keeps the label from taking taps on the text.
				var label = new Label
				{
					InputTransparent = true,
					Margin = new Thickness(10d, 0d),
					FormattedText = formattedText
				};
				// IsEnabled comes from the item, so a disabled setting shows its label in the
				// disabled state.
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
		/// Checks the page dictionary and then the application's, returning null when neither has
		/// the key. The page dictionary built in InitializeComponent holds only templates and the
		/// selector, so color and style keys normally come from the application.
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

		/// <summary>
		/// Builds the row shown for a single <see cref="ProductSettingItem"/>.
		/// </summary>
		/// <returns>The row view.</returns>
		private View CreateProductSettingItemView()
		{
			// Builds the same grid as CreateProductSettingItemTemplate, but without the IsEnabled
			// binding and with colors and style set through LookupResource.
			bool isPhone = DeviceInfo.Current.Idiom == DeviceIdiom.Phone;
			double fontSize = isPhone ? 17d : 22d;

			var grid = new Grid
			{
				HeightRequest = isPhone ? 50d : 70d,
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Star),
					new RowDefinition(new GridLength(1d))),
			};

			var titleSpan = new Span { FontSize = fontSize };
			titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));
			titleSpan.SetValue(Span.TextColorProperty, this.LookupResource("PrimaryText"));

			var lineBreakSpan = new Span { Text = "\n", FontSize = fontSize };

			var detailSpan = new Span { FontSize = fontSize };
			detailSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Detail));
			detailSpan.SetValue(Span.TextColorProperty, this.LookupResource("Gray600"));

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
			if (this.Resources.TryGetValue(key, out object value))
			{
				return value;
			}

			// When Application.Current is null, the lookup ends with null.
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}

			return null;
		}

		private object LoadSteerLockTemplate()
		{
			// The OnIdiom values convert to double for the current idiom: 50 high with font 17 on
			// a phone, and 70 with 22 elsewhere.
			var layout = new Grid
			{
				HeightRequest = new OnIdiom<double> { Phone = 50, Default = 70 },
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(new GridLength(1))
				}
			};

			var titleLabel = new Label
			{
				Margin = new Thickness(10, 0),
				VerticalOptions = LayoutOptions.Center,
				FontSize = new OnIdiom<double> { Phone = 17, Default = 22 }
			};
			Grid.SetRow(titleLabel, 0);
			titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(ProductSettingItem.Title)));
			titleLabel.SetValue(Label.TextColorProperty, FindStaticResource("PrimaryText"));
			layout.Children.Add(titleLabel);

			var steerLockSwitch = new Switch
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(10, 0)
			};
			// Title and switch share grid row 0, and End alignment places the switch at the far
			// edge of the title's row.
			Grid.SetRow(steerLockSwitch, 0);
			// VisibleSteerLockControl is read from the page view model, not from the item.
			steerLockSwitch.SetBinding(
				Switch.IsToggledProperty,
				new Binding(
					"VisibleSteerLockControl",
					source: new RelativeBindingSource(
						RelativeBindingSourceMode.FindAncestorBindingContext,
						typeof(GeneralSettingsPageViewModel))));
			layout.Children.Add(steerLockSwitch);

			var divider = new BoxView();
			Grid.SetRow(divider, 1);
			divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
			layout.Children.Add(divider);

			return layout;
		}

		/// <summary>
		/// Uses the same search order as FindResource, but a missing key throws
		/// KeyNotFoundException. A missing PrimaryText or RowDivider therefore fails when a
		/// steer-lock row is built.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		/// <summary>
		/// The text is a fixed resource string rather than the item's Title. Color and style are
		/// read only from Application.Current.Resources, skipping the page dictionary that the
		/// other helpers check first.
		/// </summary>
		private object LoadDataTemplate()
		{
			Grid grid = new Grid()
			{
				HeightRequest = DeviceInfo.Idiom == DeviceIdiom.Phone ? 50 : 70,
				RowDefinitions =
				{
					new RowDefinition() { Height = GridLength.Star },
					new RowDefinition() { Height = new GridLength(1)}
				}
			};

			grid.Add(new Label()
			{
				Text = ResourceStrings.ICloudStopLoginNotification,
				FontSize = DeviceInfo.Idiom == DeviceIdiom.Phone ? 17 : 22,
				Margin = new Thickness(10, 0),
				VerticalOptions = LayoutOptions.Center,
				TextColor = (Color)Application.Current.Resources["PrimaryText"]
			}, 0, 0);

			Switch toggle = new Switch
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(10, 0)
			};
			// Like the other switch rows, this binds to the page view model's
			// ICloudStopLoginNotification rather than to the row item.
			toggle.SetBinding(Switch.IsToggledProperty,
							  new Binding("ICloudStopLoginNotification",
										  source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext,
										  typeof(GeneralSettingsPageViewModel))));
			grid.Add(toggle, 0, 0);


			// Row 1 is the 1-unit divider row, so the divider draws the line under each setting.
			grid.Add(new BoxView()
			{
				Style = (Style)Application.Current.Resources["RowDivider"]
			}, 0, 1);

			return grid;
		}
	}
}
