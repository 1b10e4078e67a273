/*
 * Picks the data template for each item in a list that mixes clients, farms and fields, by
 * matching the item's runtime type to one of three templates that a page assigns through the
 * properties.
 */
using TormeVan.Farm.FarmObjects;
namespace TormeVan.Maui.Features.FieldOperations.TemplateSelectors
{
    public class SelectFieldPageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? ClientsTemplate { get; set; }
        public DataTemplate? FarmsTemplate { get; set; }
        public DataTemplate? FieldsTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object? item, BindableObject container)
        {
            // A template property left unset makes this return null; any other item type,
            // including null, throws.
            return item switch
            {
                Client => ClientsTemplate,
                TormeVan.Farm.FarmObjects.Farm => FarmsTemplate,
                Field => FieldsTemplate,
                _ => throw new NotSupportedException($"{item?.GetType().Name} is not a valid {nameof(SelectFieldPageTemplateSelector)} type")
            };
        }
    }
}
