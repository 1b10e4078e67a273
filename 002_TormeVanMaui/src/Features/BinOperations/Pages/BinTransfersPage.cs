using TormeVan.Common;
using TormeVan.Maui.UI.Controls.Shared;
using Velmezo.SyvofenApp.Maui.Features.BinOperations.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransfersPage : global::TormeVan.Maui.Utils.Mvvm.BasePage
{
    private object LoadTransferRowTemplate()
    {
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1d))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(96d)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(DeviceInfo.Idiom == DeviceIdiom.Phone ? 52d : 96d))
            }
        };

        // Added before the indicator at the same cell, so it draws behind it as the indicator's
        // background.
        var background = new BoxView { Color = MauiEColors.LightestGray };
        grid.Add(background, 0, 0);

        var indicator = new FlexLayout
        {
            Direction = FlexDirection.Row,
            AlignItems = FlexAlignItems.Center,
            JustifyContent = FlexJustify.SpaceEvenly,
            Margin = new Thickness(2d)
        };

        var sourceLabel = new Label();
        // The source bin name comes from the page view model, not the transfer, so every row shows
        // the same selected bin.
        sourceLabel.SetBinding(Label.TextProperty, new Binding("SelectedBin.Name", source: ViewModelSource()));
        sourceLabel.Style = FindStaticResource("TransferIndicatorNameStyle") as Style;
        indicator.Children.Add(sourceLabel);

        var arrow = new FALabel();
        arrow.SetValue(FALabel.ImageSourceProperty, "\uF30B");
        arrow.SetValue(FALabel.TextColorProperty, MauiEColors.DarkGray);
        indicator.Children.Add(arrow);

        var destinationLabel = new Label();
        destinationLabel.SetBinding(Label.TextProperty, new Binding("Destination.Name"));
        destinationLabel.Style = FindStaticResource("TransferIndicatorNameStyle") as Style;
        indicator.Children.Add(destinationLabel);

        grid.Add(indicator, 0, 0);

        var details = new TransferDetailsControl();
        details.SetBinding(TransferDetailsControl.LocalTimeStringProperty, new Binding("LocalTimeString"));
        details.SetBinding(TransferDetailsControl.LocalDateStringProperty, new Binding("LocalDateString"));
        details.SetBinding(TransferDetailsControl.CropNameProperty, new Binding("Crop.Name"));
        details.SetBinding(TransferDetailsControl.DensityProperty, new Binding("Density"));
        details.SetBinding(TransferDetailsControl.WeightProperty, new Binding("Weight"));
        details.SetBinding(TransferDetailsControl.UnitSettingsProperty, new Binding("UnitSettings", source: ViewModelSource()));
        grid.Add(details, 1, 0);

        var editButton = new FontIconButton();
        editButton.SetValue(FontIconButton.IconSourceProperty, "\uF304");
        editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
        editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditCommand", source: ViewModelSource()));
        // Binding "." passes the whole transfer bound to this row as the command parameter, so the
        // page-level EditCommand knows which transfer to edit.
        editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
        grid.Add(editButton, 2, 0);

        var divider = new BoxView();
        Grid.SetColumnSpan(divider, 3);
        divider.Style = FindStaticResource("RowDivider") as Style;
        // The divider sits alone in the 1-unit second row, spanning all three columns.
        grid.Add(divider, 0, 1);

        return grid;
    }

    /// <summary>
    /// Bindings that use this source skip the row's own BindingContext (the transfer) and resolve
    /// against the nearest ancestor whose BindingContext is a BinTransfersPageViewModel, so
    /// page-level values such as SelectedBin, UnitSettings and EditCommand can be reached from
    /// inside a row.
    /// </summary>
    private static RelativeBindingSource ViewModelSource() =>
        new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel));

    /// <summary>
    /// Page resources are checked before application resources, so a page-level style overrides an
    /// app-wide one with the same key; null is returned when neither has the key, and the "as
    /// Style" casts then leave the default style.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
