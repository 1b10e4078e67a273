/*
 * Picks a template for each list item: the Bin whose Id equals EConstants.OutBinGuid gets
 * OutBinTemplate, and every other item gets BinTemplate.
 */
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.TemplateSelectors;

public class BinTemplateSelector : DataTemplateSelector
{
    public DataTemplate OutBinTemplate { get; set; }
    public DataTemplate BinTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item == null)
        {
            return null;
        }

        // Items that are not a Bin fall back to BinTemplate instead of throwing.
        if (!(item is Bin bin))
        {
            return BinTemplate;
        }

        return bin.Id.Equals(EConstants.OutBinGuid) ? OutBinTemplate : BinTemplate;
    }
}
