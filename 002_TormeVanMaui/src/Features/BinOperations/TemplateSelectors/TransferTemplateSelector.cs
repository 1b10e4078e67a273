/*
 * Picks a data template for each BinTransfer by its TransferType, mapping Unknown, In and Out to
 * the three template properties set on the selector.
 */
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.TemplateSelectors;
public class TransferTemplateSelector : DataTemplateSelector
{
    public DataTemplate TransferInTemplate { get; set; }
    public DataTemplate TransferOutTemplate { get; set; }
    public DataTemplate TransferUnknownTemplate { get; set; }

    /// <returns>The DataTemplate to use based on the direction of the transfer.</returns>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Unlike BinTemplateSelector, an item that is not a BinTransfer throws instead of getting
        // a fallback template.
        if (item is not BinTransfer transfer)
        {
            throw new NotSupportedException(item.GetType().Name + " is not a valid TransferTemplateSelector type");
        }

        // A TransferType value outside the three named cases throws instead of returning a null
        // template.
        DataTemplate template = transfer.TransferType switch
        {
            BinTransferType.Unknown => TransferUnknownTemplate,
            BinTransferType.In => TransferInTemplate,
            BinTransferType.Out => TransferOutTemplate,
            _ => throw new NotSupportedException($"{transfer.TransferType} is not a valid {nameof(transfer.TransferType)}"),
        };
        return template;
    }
}
