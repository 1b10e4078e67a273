/*
 * Abstract base that fixes a PageDataType at construction and exposes it read-only.
 */
using TormeVan.Common.Enums;

namespace TormeVan.Maui.Utils.ViewModelAttributes;

public abstract class BaseViewModelAttributes
{
    protected BaseViewModelAttributes(PageDataType pageDataType)
    {
        PageDataType = pageDataType;
    }

    public PageDataType PageDataType { get; }
}
