/*
 * Holds the arguments for the bin transfers page: a PageDataType, an optional selected bin and a
 * flag asking for every transfer. The constructor throws ArgumentException when it gets a bin
 * together with the flag.
 */
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.Models;

public class BinTransfersPageViewModelAttributes : BaseViewModelAttributes
{
    public Bin? SelectedBin { get; set; }
    public bool ShowAllTransfers { get; set; }
    public BinTransfersPageViewModelAttributes(PageDataType pageDataType, Bin? selectedBin = null, bool showAllTransfers = false) : base(pageDataType)
    {
        if (showAllTransfers && selectedBin != null)
        {
            throw new ArgumentException($"{nameof(selectedBin)} must be null if {nameof(showAllTransfers)} is {true}.");
        }
        ShowAllTransfers = showAllTransfers;
        SelectedBin = selectedBin;
    }
}
