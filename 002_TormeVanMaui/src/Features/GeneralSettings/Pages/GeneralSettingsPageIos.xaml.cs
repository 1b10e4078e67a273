using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using TormeVan.Maui.Features.GeneralSettings.TemplateSelectors;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.GeneralSettings.Pages
{
	public partial class GeneralSettingsPageIos : BasePage
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			this.Resources = resources;

			var settingTemplate = new DataTemplate(CreatePickerSettingRow);
			resources.Add("SettingTemplate", settingTemplate);
			var masterSettingTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("MasterSettingTemplate", masterSettingTemplate);
			var binWarningTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("BinWarningTemplate", binWarningTemplate);
			var steerLockTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("SteerLockTemplate", steerLockTemplate);
			var unloadWeightAlarmsTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("UnloadWeightAlarmsTemplate", unloadWeightAlarmsTemplate);
			var foldFailAlarmTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("FoldFailAlarmTemplate", foldFailAlarmTemplate);
			var augerUnfoldedAlarmTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("AugerUnfoldedAlarmTemplate", augerUnfoldedAlarmTemplate);
			var groupUnloadsByTruckloadTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("GroupUnloadsByTruckloadTemplate", groupUnloadsByTruckloadTemplate);
			var truckSelectionClearsPrevTruckTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("TruckSelectionClearsPrevTruckTemplate", truckSelectionClearsPrevTruckTemplate);
			var visibleCartBalanceIndicatorTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("VisibleCartBalanceIndicatorTemplate", visibleCartBalanceIndicatorTemplate);
			var iCloudStopLoginNotificationTemplate = new DataTemplate(CreateSwitchSettingRow);
			resources.Add("ICloudStopLoginNotificationTemplate", iCloudStopLoginNotificationTemplate);

			var generalTemplateSelector = new GeneralTemplateSelector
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

		private static StackLayout CreateSettingRowLayout()
		{
			var row = new StackLayout
			{
				Padding = new Thickness(20, 0),
				HeightRequest = 60,
				Spacing = 10,
			};
			row.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
			row.SetValue(FlexLayout.AlignItemsProperty, FlexAlignItems.Center);
			row.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.SpaceBetween);
			// A dynamic resource reference, so the row picks up a new color when the resource
			// dictionary changes at runtime.
			row.SetDynamicResource(VisualElement.BackgroundColorProperty, "ProcessingPanels");
			return row;
		}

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
			// Lets a long setting name shrink and truncate instead of pushing the control off the
			// row.
			label.SetValue(FlexLayout.ShrinkProperty, 1f);
			label.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneWay));
			return label;
		}

		/// <summary>
		/// The picker binds one way, so a choice made in it is not written back to
		/// CurrentCollectionItem through this binding.
		/// </summary>
		private static View CreatePickerSettingRow()
		{
			var row = CreateSettingRowLayout();
			row.Add(CreateSettingLabel());

			var picker = new Picker();
			picker.SetValue(FlexLayout.ShrinkProperty, 1f);
			picker.SetBinding(Picker.ItemsSourceProperty, new Binding("CollectionItems", BindingMode.OneWay));
			picker.SetBinding(Picker.SelectedItemProperty, new Binding("CurrentCollectionItem", BindingMode.OneWay));
			row.Add(picker);

			return row;
		}

		/// <summary>
		/// Every switch template uses this factory, so those rows share one layout and differ only
		/// by the template key the selector returns.
		/// </summary>
		private static View CreateSwitchSettingRow()
		{
			var row = CreateSettingRowLayout();
			row.Add(CreateSettingLabel());

			var switchControl = new Switch();
			// No mode is given, so IsToggled uses its default binding mode, and flipping the
			// switch updates the bound item.
			switchControl.SetBinding(Switch.IsToggledProperty, new Binding("IsToggled"));
			row.Add(switchControl);

			return row;
		}
	}
}
