/*
 * Chooses the data template for an entry in the general settings list by matching its exact Name.
 * One setting name gets the value template and another gets the boolean template. Any other item
 * or name throws.
 */
namespace Velmezo.SD7.App.Maui.Features.General.TemplateSelectors
{
    public class GeneralTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ValueTemplate { get; set; }
        public DataTemplate BooleanTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is not GeneralSettingItem setting)
                throw new NotSupportedException(string.Format(ResourceStrings.InvalidGeneralSettingItem, item.GetType().Name));

            switch (setting.Name)
            {
                case "Preset Step Size":
                    return ValueTemplate;
                case "Inverse Steering":
                    return BooleanTemplate;
                // A name that differs even in case or spacing ends up here, so each new setting
                // needs its own case above.
                default:
                    throw new NotSupportedException(string.Format(ResourceStrings.InvalidGeneralSettingItem, item.GetType().Name));
            }
        }
    }
}
