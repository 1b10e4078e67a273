/*
 * Holds the arguments for the bin transfers form page: a PageDataType for the base and an optional
 * bin and transfer, both null unless passed and fixed after construction.
 */
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.Models;

public class BinTransfersFormPageViewModelAttributes : BaseViewModelAttributes
{
    public Bin? Bin { get; }

    public BinTransfersFormPageViewModelAttributes(PageDataType pageDataType, Bin? bin = null, BinTransfer? binTransfer = null) : base(pageDataType)
    {
        Bin = bin;
        BinTransfer = binTransfer;
    }
    public BinTransfer? BinTransfer { get; }
}
