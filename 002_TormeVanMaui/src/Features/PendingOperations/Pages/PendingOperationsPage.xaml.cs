/*
 * Builds the pending-operations page in code. It registers one data template per operation kind
 * and hands them to a template selector that picks each list row's template. The layout has a
 * header with select-all and clear buttons, the bound list with an empty-state footer, and
 * cancel/execute buttons. Commands and visibility all come from bindings to the view model passed
 * to the constructor.
 */
using System.Collections.Generic;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Mvvm.DependencyInjection;
using TormeVan.Maui.Features.PendingOperations.Controls;
using TormeVan.Maui.Features.PendingOperations.TemplateSelectors;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Converters;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.PendingOperations.Pages;

public partial class PendingOperationsPage: BasePage
{
	public PendingOperationsPage(PendingOperationsPageViewModel vm) : base(vm)
        {
            // Builds the layout first, so named elements exist before bindings
            // resolve against the view model.
            InitializeComponent();

            BindingContext = vm;
        }

    /// <summary>
    /// Templates and the selector are created before the list so they can be assigned as its
    /// ItemTemplate. The phone idiom shrinks sizes, e.g. the header row is 48 rather than 72.
    /// </summary>
    private void InitializeComponent()
    {
        var isPhone = DeviceInfo.Current.Idiom == DeviceIdiom.Phone;

        // Resources
        var clientOperation = new DataTemplate(LoadClientOperationTemplate);
        Resources.Add("ClientOperation", clientOperation);
        var cropOperation = new DataTemplate(LoadCropOperationTemplate);
        Resources.Add("CropOperation", cropOperation);
        var binOperation = new DataTemplate(LoadBinOperationTemplate);
        Resources.Add("BinOperation", binOperation);
        var farmOperation = new DataTemplate(LoadFarmOperationTemplate);
        Resources.Add("FarmOperation", farmOperation);
        var fieldOperation = new DataTemplate(LoadFieldOperationTemplate);
        Resources.Add("FieldOperation", fieldOperation);
        var truckOperation = new DataTemplate(LoadTruckOperationTemplate);
        Resources.Add("TruckOperation", truckOperation);
        var offsetOperation = new DataTemplate(LoadOffsetOperationTemplate);
        Resources.Add("OffsetOperation", offsetOperation);
        var uefAddTemplate = new DataTemplate(LoadUefAddTemplate);
        Resources.Add("UefAddTemplate", uefAddTemplate);
        var uefEditTemplate = new DataTemplate(LoadUefEditTemplate);
        Resources.Add("UefEditTemplate", uefEditTemplate);
        var uefDeleteTemplate = new DataTemplate(LoadUefDeleteTemplate);
        Resources.Add("UefDeleteTemplate", uefDeleteTemplate);
        var transferOperation = new DataTemplate(LoadTransferOperationTemplate);
        Resources.Add("TransferOperation", transferOperation);

        var notBooleanConverter = new NotBooleanConverter();
        Resources.Add("NotBooleanConverter", notBooleanConverter);

        var operationResultTemplateSelector = new OperationResultTemplateSelector
        {
            ClientOperationTemplate = clientOperation,
            CropOperationTemplate = cropOperation,
            BinOperationTemplate = binOperation,
            FarmOperationTemplate = farmOperation,
            FieldOperationTemplate = fieldOperation,
            TruckOperationTemplate = truckOperation,
            OffsetOperationTemplate = offsetOperation,
            UefAddTemplate = uefAddTemplate,
            UefEditTemplate = uefEditTemplate,
            UefDeleteTemplate = uefDeleteTemplate,
            TransferOperationTemplate = transferOperation,
        };
        Resources.Add("OperationResultTemplateSelector", operationResultTemplateSelector);

        // Page layout
        var rootGrid = new Grid();
        rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(isPhone ? 48 : 72)));
        rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(isPhone ? 52 : 96)));

        // Header
        var headerGrid = new Grid();
        headerGrid.SetValue(Grid.RowProperty, 0);
        headerGrid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("Primary"));
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(isPhone ? 40 : 96)));
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(isPhone ? 40 : 96)));

        var titleLabel = new Label();
        titleLabel.SetValue(Grid.ColumnProperty, 0);
        titleLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("TitleLabelStyle"));
        titleLabel.SetValue(Label.TextColorProperty, FindStaticResource("Gray100"));
        titleLabel.Text = "Pending Operations";
        headerGrid.Children.Add(titleLabel);

        var selectAllButton = new FontIconButton();
        selectAllButton.SetValue(Grid.ColumnProperty, 1);
        selectAllButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
        selectAllButton.SetValue(FontIconButton.IconColorProperty, FindStaticResource("Gray100"));
        selectAllButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("ToggleSelectAllCommand"));
        selectAllButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("PendingOperationManager.PendingItemsExist"));
        selectAllButton.SetValue(FontIconButton.IconSourceProperty, "\uF03A");
        headerGrid.Children.Add(selectAllButton);

        var clearButton = new FontIconButton();
        clearButton.SetValue(Grid.ColumnProperty, 2);
        clearButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
        clearButton.SetValue(FontIconButton.IconColorProperty, FindStaticResource("Gray100"));
        clearButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("ClearCommand"));
        clearButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("PendingOperationManager.Pending.HasItemsFlaggedForDelete"));
        clearButton.SetValue(FontIconButton.IconSourceProperty, "\uF1F8");
        headerGrid.Children.Add(clearButton);

        rootGrid.Children.Add(headerGrid);

        // Pending operations list
        var pendingListView = new FlagForDeleteListView();
        pendingListView.SetValue(Grid.RowProperty, 1);
        pendingListView.HasUnevenRows = true;
        pendingListView.SetBinding(ListView.ItemsSourceProperty, new Binding("PendingOperationManager.Pending.PendingList"));
        pendingListView.ItemTemplate = operationResultTemplateSelector;

        var footerGrid = new Grid { Margin = new Thickness(10) };
        var emptyLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Text = "There are no pending operations!",
        };
        emptyLabel.SetValue(Label.TextColorProperty, FindStaticResource("PrimaryText"));
        emptyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PendingOperationManager.PendingItemsExist", converter: notBooleanConverter));
        footerGrid.Children.Add(emptyLabel);
        pendingListView.Footer = footerGrid;

        rootGrid.Children.Add(pendingListView);

        // Bottom buttons
        var buttonGrid = new Grid();
        buttonGrid.SetValue(Grid.RowProperty, 2);
        buttonGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        buttonGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        buttonGrid.Padding = new Thickness(isPhone ? 4 : 8);
        buttonGrid.ColumnSpacing = isPhone ? 4 : 8;

        var cancelButton = new Button();
        cancelButton.SetValue(Grid.ColumnProperty, 0);
        cancelButton.SetValue(VisualElement.StyleProperty, FindStaticResource("PageConfirmButtonStyle"));
        cancelButton.Text = ResourceStrings.Cancel;
        cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
        buttonGrid.Children.Add(cancelButton);

        var executeButton = new Button();
        executeButton.SetValue(Grid.ColumnProperty, 1);
        executeButton.SetValue(VisualElement.StyleProperty, FindStaticResource("PageConfirmButtonStyle"));
        executeButton.Text = ResourceStrings.Execute;
        executeButton.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("PrimaryLight"));
        executeButton.SetBinding(Button.CommandProperty, new Binding("ExecutePendingOperationsCommand"));
        buttonGrid.Children.Add(executeButton);

        rootGrid.Children.Add(buttonGrid);

        Content = rootGrid;
    }

    /// <summary>
    /// Page resources are checked before application resources. A key found in neither throws
    /// KeyNotFoundException, so a missing style or color stops page construction instead of
    /// returning null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        throw new KeyNotFoundException($"Resource \"{key}\" not found.");
    }

    /// <summary>
    /// Crop and the three Uef kinds share the base view, while the other kinds get a type-specific
    /// view.
    /// </summary>
    private object LoadClientOperationTemplate() => LoadCell(new PendingClientOperationView());
    private object LoadCropOperationTemplate() => LoadCell(new BasePendingOperationView());
    private object LoadBinOperationTemplate() => LoadCell(new PendingBinOperationView());
    private object LoadFarmOperationTemplate() => LoadCell(new PendingFarmOperationView());
    private object LoadFieldOperationTemplate() => LoadCell(new PendingFieldOperationView());
    private object LoadTruckOperationTemplate() => LoadCell(new PendingTruckOperationView());
    private object LoadOffsetOperationTemplate() => LoadCell(new PendingOffsetOperationView());
    private object LoadUefAddTemplate() => LoadCell(new BasePendingOperationView());
    private object LoadUefEditTemplate() => LoadCell(new BasePendingOperationView());
    private object LoadUefDeleteTemplate() => LoadCell(new BasePendingOperationView());
    private object LoadTransferOperationTemplate() => LoadCell(new PendingTransferOperationView());

    /// <summary>
    /// The template factories call this for each cell the list creates, so every cell gets its own
    /// view and binding.
    /// </summary>
    private static ViewCell LoadCell(BasePendingOperationView view)
    {
            // Each cell's own binding context is its list item, so UnitSettings is read from the
            // nearest ancestor whose binding context is a PendingOperationsPageViewModel.
            view.SetBinding(
                BasePendingOperationView.UnitSettingsProperty,
                new Binding(
                    "UnitSettings",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(PendingOperationsPageViewModel))));

            // ListView templates must produce cells, so the view is wrapped in a ViewCell.
            return new ViewCell { View = view };
    }
}
