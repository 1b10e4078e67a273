/*
 * Picks the view template for restricted parameter setting items by parameter type.
 */
using Velmezo.SD7.App.Maui.Utils.DataModels;
using Velmezo.SD7.Parameters;
using RenviRio.Protocol;

namespace Velmezo.SD7.App.Maui.Features.Controller.TemplateSelectors;

public class RestrictedTemplateSelector : DataTemplateSelector
{
    public DataTemplate BooleanParameterTemplate { get; set; }

    public DataTemplate NumericParameterTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is RestrictedParameterSettingItem restrictedParameter)
        {
            // Only ParameterType.Bool gets the boolean template; every other parameter type falls
            // through to the numeric template.
            return restrictedParameter.ParameterType == ParameterType.Bool
                ? BooleanParameterTemplate
                : NumericParameterTemplate;
        }

        // A null item also reaches here, and item.GetType() then throws NullReferenceException
        // instead of NotSupportedException.
        throw new NotSupportedException($"{item.GetType().Name} is not a valid RestrictedTemplateSelector type");
    }
}
