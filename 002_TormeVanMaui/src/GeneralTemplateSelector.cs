/*
 * Rejects every item it is asked to choose for by throwing NotSupportedException, with a resource
 * message that names the item's runtime type.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Maui;

public class GeneralTemplateSelector : DataTemplateSelector
{
    public DataTemplate? ValueTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        => throw new NotSupportedException(string.Format(ResourceStrings.InvalidGeneralSettingItem, item.GetType().Name));
}
