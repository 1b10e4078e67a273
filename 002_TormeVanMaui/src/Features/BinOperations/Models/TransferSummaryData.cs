using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.Models;

/// <summary>
/// What a transfer (or an edit of one) does to its source and destination bins, for the user to
/// confirm: section 0 is the source bin, section 1 the destination.
/// </summary>
public class TransferSummaryData
{
    public TransferSummaryData(BinTransfer newTransfer) : this(null, newTransfer)
    {
    }

    /// <summary>
    /// An edit: the old transfer is taken back out of the bins before the new one is put in.
    /// </summary>
    public TransferSummaryData(BinTransfer oldTransfer, BinTransfer newTransfer)
    {
        NewTransfer = newTransfer;
        SummarySections = new List<TransferSummarySection>
        {
            new(TransferSummarySectionType.Source, newTransfer.Source, oldTransfer, newTransfer),
            new(TransferSummarySectionType.Destination, newTransfer.Destination, oldTransfer, newTransfer),
        };
    }

    public BinTransfer NewTransfer { get; }

    public List<TransferSummarySection> SummarySections { get; }
}

/// <summary>
/// One bin of a transfer summary: its weight now and once the transfer is made.
/// </summary>
public class TransferSummarySection
{
    public TransferSummarySection(TransferSummarySectionType type, Bin bin, BinTransfer oldTransfer, BinTransfer newTransfer)
    {
        Type = type;
        Name = bin?.Name;
        WeightBefore = bin?.AccumulatedWeightKg ?? 0;
        // The new transfer moves its weight from its source to its destination; the old one's move is undone.
        WeightAfter = WeightBefore + Change(bin, newTransfer) - Change(bin, oldTransfer);
        Different = WeightAfter != WeightBefore;
    }

    public TransferSummarySectionType Type { get; }

    public string Name { get; }

    public double WeightBefore { get; }

    public double WeightAfter { get; }

    public bool Different { get; }

    private static double Change(Bin bin, BinTransfer transfer)
    {
        if (bin == null || transfer == null)
        {
            return 0;
        }

        return (transfer.Destination?.Id == bin.Id ? transfer.Weight : 0) - (transfer.Source?.Id == bin.Id ? transfer.Weight : 0);
    }
}
