/*
 * Shows a before-and-after summary of a bin transfer and, on confirmation, queues it as a pending
 * operation. OnAttributesReceived resolves the data manager and queuer for the page's data type.
 * It then either takes a prepared summary or builds one from a copy of a transfer being deleted.
 * Confirm queues a delete, update or add and navigates back, while Cancel only navigates back.
 * Both commands rely on OnAttributesReceived having run first, since the queuer and summary are
 * set only there.
 */
using System.Linq.Expressions;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;
using Common.Logging;
using Common.Tools;
using CommunityToolkit.Mvvm.Input;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransferSummaryPageViewModel : BasePageViewModel
{
    private ILog _logger;
    private IDataManager _dataManager;
    private readonly IServiceResolver _serviceResolver;
    private IPendingOperationQueuer _pendingOperationQueuer;
    /// <summary>
    /// Set only when the page opens in delete mode; Confirm checks it to choose between a delete
    /// and an add or update.
    /// </summary>
    private BinTransfer? _transferToDelete;

    public IUnitSettings UnitSettings { get; private set; }
    private TransferSummaryData TransferSummary { get; set; }
    /// <summary>
    /// Raised only for a prepared summary whose destination section is marked different; delete
    /// mode leaves it false.
    /// </summary>
    public bool HasChanged { get; private set; }

    public TransferSummarySection Source { get; private set; }

    public TransferSummarySection Destination { get; private set; }

    public BinTransferSummaryPageViewModel(ILogProvider logProvider, IServiceResolver serviceResolver, IUnitSettings unitSettings, BasePageService basePageService)
        : base(basePageService)
    {
        _logger = logProvider.GetLogger<BinTransferSummaryPageViewModel>();
        _serviceResolver = serviceResolver;
        UnitSettings = unitSettings;
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        if (attributes is not BinTransferSummaryPageViewModelAttributes attributesRec)
        {
            return base.OnAttributesReceived(attributes);
        }

        _dataManager = _serviceResolver.GetDataManager(attributesRec.PageDataType);
        _pendingOperationQueuer = _serviceResolver.GetPendingOperationQueuer(attributesRec.PageDataType);

        // Clearing these stops a delete target or change flag from earlier attributes from
        // carrying into this summary.
        HasChanged = false;
        _transferToDelete = null;
        if (attributesRec.TransferSummaryData != null)
        {
            TransferSummary = attributesRec.TransferSummaryData;
            // Sections are read by position, source first and destination second, so the summary
            // needs at least two.
            Source = TransferSummary.SummarySections[0];
            Destination = TransferSummary.SummarySections[1];
            OnPropertyChanged(nameof(Source));
            OnPropertyChanged(nameof(Destination));
            if (Destination.Different)
            {
                HasChanged = true;
                OnPropertyChanged(nameof(HasChanged));
            }
        }
        else if (attributesRec.BinTransferToDelete != null)
        {
            _transferToDelete = attributesRec.BinTransferToDelete;
            // The summary uses a copy with negated weight, so a 500 transfer shows as -500 and the
            // sections display the effect of undoing it.
            BinTransfer reversedTransfer = new()
            {
                Id = _transferToDelete.Id,
                Weight = -_transferToDelete.Weight,
                DateTime = _transferToDelete.DateTime,
                Crop = _transferToDelete.Crop,
                Density = _transferToDelete.Density,
                Source = _transferToDelete.Source,
                Destination = _transferToDelete.Destination,
                LastModifiedDate = DateTime.UtcNow
            };
            TransferSummary = new TransferSummaryData(reversedTransfer);
            Source = TransferSummary.SummarySections[0];
            Destination = TransferSummary.SummarySections[1];
            OnPropertyChanged(nameof(Source));
            OnPropertyChanged(nameof(Destination));
        }

        return base.OnAttributesReceived(attributes);
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await NavigateBackAsync(null, false);
    }

    [RelayCommand]
    private async Task Confirm()
    {
        if (_transferToDelete != null)
        {
            // The original transfer is queued here, not the negated copy used for display.
            await _pendingOperationQueuer.QueueOperation(new TransferOperation
            {
                Id = Guid.NewGuid(),
                Action = SimpleAction.Delete,
                Transfer = _transferToDelete
            });
        }
        else
        {
            // The shared NewTransfer object gets a fresh modification time before it is queued.
            TransferSummary.NewTransfer.LastModifiedDate = DateTime.UtcNow;
            await _pendingOperationQueuer.QueueOperation(new TransferOperation
            {
                Id = Guid.NewGuid(),
                Action = _dataManager.ViewableTransfers.Any(t => t.Id == TransferSummary.NewTransfer.Id) ?
                    SimpleAction.Update : SimpleAction.Add,
                Transfer = TransferSummary.NewTransfer
            });
        }

        // Passes true where Cancel passes false.
        await NavigateBackAsync(null, true);
    }
}
