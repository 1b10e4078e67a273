using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.Models;

/// <summary>
/// The bin picked on the select bin page, handed back to the transfer form with the end it is for.
/// </summary>
public class TransferBinSelect
{
    public Bin SelectedBin { get; set; }

    public TransferSelection SelectMode { get; set; }
}
