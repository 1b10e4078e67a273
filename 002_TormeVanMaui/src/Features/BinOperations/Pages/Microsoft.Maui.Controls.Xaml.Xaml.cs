#pragma warning disable
using TormeVan.Maui.UI.Controls.Shared;
using Velmezo.SyvofenApp.Maui.Features.BinOperations.Controls;
using TormeVan.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TormeVan.Maui.Features.BinOperations.Pages {
    public partial class BinTransfersPage
    {
        private sealed partial class ww
        {
            /// <summary>
            /// Builds a new row view for each item; the caller sets the binding context to a
            /// transfer, and all bindings except UnitSettings and EditCommand resolve against it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var dldFrameColorDM = MauiEColors.LightestGray;
                var dldFrameDefaultTextColorDM = MauiEColors.DarkGray;
                var dldFrameSrcLabelIconGlyph = "\uF30B";
                var dldFrameTransferButtonIcon = "\uF304";

                var dldFrameMainGrid = new Grid();
                // The second row is a fixed 1-unit strip used only by the divider; the first row
                // takes all remaining height.
                dldFrameMainGrid.RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1.0)));
                // The button column narrows to 52 on phones and stays 96 elsewhere, leaving more
                // room for the details in the star column.
                dldFrameMainGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(96.0)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(DeviceInfo.Idiom == DeviceIdiom.Phone ? 52.0 : 96.0)));

                // The box fills the first column behind the names and arrow, giving the
                // source/destination block its background; it must be added before the flex layout
                // so it draws underneath.
                var dldFrameBoxView = new BoxView();
                dldFrameBoxView.SetValue(Grid.RowProperty, 0);
                dldFrameBoxView.SetValue(Grid.ColumnProperty, 0);
                dldFrameBoxView.SetValue(BoxView.ColorProperty, dldFrameColorDM);
                dldFrameMainGrid.Children.Add(dldFrameBoxView);

                var dldFrameFlexSrcDestDM = new FlexLayout();
                dldFrameFlexSrcDestDM.SetValue(Grid.RowProperty, 0);
                dldFrameFlexSrcDestDM.SetValue(Grid.ColumnProperty, 0);
                dldFrameFlexSrcDestDM.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
                dldFrameFlexSrcDestDM.SetValue(FlexLayout.AlignItemsProperty, FlexAlignItems.Center);
                dldFrameFlexSrcDestDM.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.SpaceEvenly);
                // The 2-unit margin keeps the names and arrow inside the coloured box in the same
                // cell.
                dldFrameFlexSrcDestDM.SetValue(View.MarginProperty, new Thickness(2.0));

                var dldFrameSrcLabelTextDM = new Label();
                dldFrameSrcLabelTextDM.SetBinding(Label.TextProperty, new Binding("Source.Name"));
                // The style is a dynamic resource, so it follows later changes to the resource
                // dictionary.
                dldFrameSrcLabelTextDM.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
                dldFrameFlexSrcDestDM.Children.Add(dldFrameSrcLabelTextDM);

                var dldFrameSrcLabelIconDM = new FALabel();
                dldFrameSrcLabelIconDM.SetValue(FALabel.ImageSourceProperty, dldFrameSrcLabelIconGlyph);
                dldFrameSrcLabelIconDM.SetValue(FALabel.TextColorProperty, dldFrameDefaultTextColorDM);
                dldFrameFlexSrcDestDM.Children.Add(dldFrameSrcLabelIconDM);

                var dldFrameDestLabelTextDM = new Label();
                dldFrameDestLabelTextDM.SetBinding(Label.TextProperty, new Binding("Destination.Name"));
                dldFrameDestLabelTextDM.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
                dldFrameFlexSrcDestDM.Children.Add(dldFrameDestLabelTextDM);
                dldFrameMainGrid.Children.Add(dldFrameFlexSrcDestDM);

                var dldFrameBinTransferDetailsControl = new TransferDetailsControl();
                dldFrameBinTransferDetailsControl.SetValue(Grid.RowProperty, 0);
                dldFrameBinTransferDetailsControl.SetValue(Grid.ColumnProperty, 1);
                dldFrameBinTransferDetailsControl.SetBinding(TransferDetailsControl.LocalTimeStringProperty, new Binding("LocalTimeString"));
                dldFrameBinTransferDetailsControl.SetBinding(TransferDetailsControl.LocalDateStringProperty, new Binding("LocalDateString"));
                dldFrameBinTransferDetailsControl.SetBinding(TransferDetailsControl.CropNameProperty, new Binding("Crop.Name"));
                dldFrameBinTransferDetailsControl.SetBinding(TransferDetailsControl.DensityProperty, new Binding("Density"));
                dldFrameBinTransferDetailsControl.SetBinding(TransferDetailsControl.WeightProperty, new Binding("Weight"));
                // UnitSettings belongs to the page's view model, not the transfer, so the binding
                // climbs to the nearest ancestor whose binding context is a
                // BinTransfersPageViewModel.
                dldFrameBinTransferDetailsControl.SetBinding(TransferDetailsControl.UnitSettingsProperty, new Binding("UnitSettings",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel))));
                dldFrameMainGrid.Children.Add(dldFrameBinTransferDetailsControl);

                var dldFrameTransferButton = new FontIconButton();
                dldFrameTransferButton.SetValue(Grid.RowProperty, 0);
                dldFrameTransferButton.SetValue(Grid.ColumnProperty, 2);
                dldFrameTransferButton.SetValue(FontIconButton.IconSourceProperty, dldFrameTransferButtonIcon);
                dldFrameTransferButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
                // EditCommand lives on the page's view model, so it is found through the
                // ancestor's binding context; the row's own context is the transfer.
                dldFrameTransferButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel))));
                // Binding to "." passes the row's whole binding context, the transfer itself, as
                // the edit command's parameter.
                dldFrameTransferButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
                dldFrameMainGrid.Children.Add(dldFrameTransferButton);

                var dldFrameDividerBoxView = new BoxView();
                dldFrameDividerBoxView.SetValue(Grid.RowProperty, 1);
                dldFrameDividerBoxView.SetValue(Grid.ColumnProperty, 0);
                // Spanning all three columns makes the divider run the full width of the row.
                dldFrameDividerBoxView.SetValue(Grid.ColumnSpanProperty, 3);
                dldFrameDividerBoxView.SetDynamicResource(VisualElement.StyleProperty, "RowDivider");
                dldFrameMainGrid.Children.Add(dldFrameDividerBoxView);

                return dldFrameMainGrid;
            }
        }
    }
}
