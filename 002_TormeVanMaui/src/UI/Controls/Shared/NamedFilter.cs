/*
 * Pairs a SortMethod with display text; Name is recomputed from Filter through GetResourceString
 * on every read, never cached.
 */
using TormeVan.Common.Enums;
using TormeVan.Common.Extensions;

namespace TormeVan.Maui.UI.Controls.Shared;

public class NamedFilter
{
    public NamedFilter(SortMethod sortMethod)
    {
        Filter = sortMethod;
    }

    public string Name => Filter.GetResourceString();

    public SortMethod Filter { get; }
}
