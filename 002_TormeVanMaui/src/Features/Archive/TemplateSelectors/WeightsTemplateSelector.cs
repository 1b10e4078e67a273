/*
 * Picks a data template from the runtime type of each bound item: a Bin, Truck or Field gets the
 * template in its own property, and any other type throws NotSupportedException.
 */
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.Archive.TemplateSelectors;

public class WeightsTemplateSelector : DataTemplateSelector
{
    public DataTemplate WeightsByFieldsTemplate { get; set; }
    public DataTemplate WeightsByTrucksTemplate { get; set; }
    public DataTemplate WeightsByBinsTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return item switch
        {
            Bin => WeightsByBinsTemplate,
            Truck => WeightsByTrucksTemplate,
            Field => WeightsByFieldsTemplate,
            _ => throw new NotSupportedException(item.GetType().Name + " is not a valid WeightsTemplateSelector type")
        };
    }
}
