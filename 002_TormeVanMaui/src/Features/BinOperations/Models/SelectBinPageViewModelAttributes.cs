/*
 * Passes the select bin page its PageDataType, the permission that decides whether editing is
 * allowed, and the transfer selection mode, which is None when the page only views.
 */
using TormeVan.Common.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;

namespace TormeVan.Maui.Features.BinOperations.Models;

public class SelectBinPageViewModelAttributes : BaseViewModelAttributes
{
    public FarmInfoActionPermission Permission { get; }
    public TransferSelection TransferSelection { get; }
    public SelectBinPageViewModelAttributes(PageDataType pageDataType, FarmInfoActionPermission permission, 
        TransferSelection transferSelection) : base(pageDataType)
    {
        Permission = permission;
        TransferSelection = transferSelection;
    }
}
