/*
 * Packs the arguments for the bin transfer summary page: the PageDataType for the base, plus
 * optional summary data and a transfer to delete, both null unless given and read-only once built.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.ViewModelAttributes;

namespace TormeVan.Maui.Features.BinOperations.Models;

public class BinTransferSummaryPageViewModelAttributes : BaseViewModelAttributes
{
    public BinTransfer BinTransferToDelete { get; }
    public TransferSummaryData TransferSummaryData { get; }
    public BinTransferSummaryPageViewModelAttributes(PageDataType pageDataType, TransferSummaryData transferSummaryData = null, BinTransfer transferToDelete = null) : base(pageDataType)
    {
        TransferSummaryData = transferSummaryData;
        BinTransferToDelete = transferToDelete;
    }
}
