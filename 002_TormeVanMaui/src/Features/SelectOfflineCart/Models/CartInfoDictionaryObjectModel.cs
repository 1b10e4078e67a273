/*
 * Pairs a long cart key with its CartInformation so that a list item can expose both as bindable
 * properties.
 */
using TormeVan.Common.SavedProperties;

namespace TormeVan.Maui.Features.SelectOfflineCart.Models;
public class CartInfoDictionaryObjectModel
{
    public long Key { get; set; }
    public CartInformation Value { get; set; }

    public CartInfoDictionaryObjectModel(long key, CartInformation value)
    {
        Key = key;
        Value = value;
    }
}
