/*
 * Runs a form that adds, edits or deletes a client, turning the user's choices into farm
 * operations handed to the pending operation manager. Navigation attributes set the mode: Add
 * starts from a blank client, and Edit works on a shallow copy so the chosen client stays
 * available for comparison and deletion. The name changes only through a prompt dialog, which also
 * re-checks whether Save is enabled. Deleting queues the client's fields, farms and the client
 * itself, and is refused when the active field belongs to that client.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Maui.Features.TruckOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using Microsoft.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class ClientFormPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Collects the operations built by Save or Delete so they are handed to QueueOperations
    /// together in one call.
    /// </summary>
    private List<FarmOperation> _farmOperations = new();

    /// <summary>
    /// Set when the edited client's id equals EConstants.DefaultGuid; it disables the name prompt
    /// and hides delete, so the default client can be neither renamed nor deleted from this form.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NotIsDefault))]
    [NotifyPropertyChangedFor(nameof(DisplayDelete))]
    [NotifyCanExecuteChangedFor(nameof(EnterClientNameCommand))]
    private bool _isDefault = false;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayDelete))]
    private bool _isClientEditMode;

    /// <summary>
    /// IsClientValid is re-raised only when this property is reassigned; renaming changes Name in
    /// place, so EnterClientName refreshes SaveCommand itself.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsClientValid))]
    private Client _tempClient;

    /// <summary>
    /// The client passed in for editing; it is null in add mode and is the object queued for
    /// deletion.
    /// </summary>
    private Client _clientToEdit;
    /// <summary>
    /// Keeps the view-only alert to one showing per view model instance, however often the page
    /// appears.
    /// </summary>
    private bool _viewOnlyAlertDisplayed;

    public bool DisplayDelete => !IsDefault && IsClientEditMode;
    private bool NotIsDefault => !IsDefault;

    private global::Common.Logging.ILog _logger;
    private IUserDialogs _userDialogs;
    private IOperationModeManager _operationModeManager;
    private IPendingOperationManager _pendingOperationManager;
    private TormeVan.Core.Master.IMasterDataManager _masterDataManager;
    /// <summary>
    /// Save is enabled only when a client exists and its name passes Verify.Name.
    /// </summary>
    private bool IsClientValid => TempClient != null && Verify.Name(TempClient.Name);
    private TormeVan.Farm.FarmObjects.IActiveFarmObjects _activeFarmObjects;

    public ClientFormPageViewModel(
        global::Common.Tools.ILogProvider logProvider,
        IUserDialogs userDialogs,
        IPendingOperationManager pendingOperationManager,
        TormeVan.Core.Master.IMasterDataManager masterDataManager,
        TormeVan.Farm.FarmObjects.IActiveFarmObjects activeFarmObjects,
        BasePageService basePageService,
        IOperationModeManager operationModeManager
    )
        : base(basePageService)
    {
        _logger = logProvider.GetLogger<ClientFormPageViewModel>();
        _userDialogs = userDialogs;
        _operationModeManager = operationModeManager;
        _pendingOperationManager = pendingOperationManager;
        _masterDataManager = masterDataManager;
        _activeFarmObjects = activeFarmObjects;
    }

    protected virtual bool IsConnectedAsMaster => _operationModeManager.IsConnectedAsMaster;

    protected override async Task OnAttributesReceived(object attributes)
    {
        // Attributes of any other type go straight to the base class and leave the current mode
        // and client untouched.
        if (attributes is not ClientFormPageViewModelAttributes clientAttributes)
        {
            await base.OnAttributesReceived(attributes);
            return;
        }

        switch (clientAttributes.Action)
        {
            case FieldOperationFormPageViewModelAction.Add:
                IsClientEditMode = false;
                _clientToEdit = null;
                IsDefault = false;
                TempClient = new Client();
                break;
            case FieldOperationFormPageViewModelAction.Edit:
                IsClientEditMode = true;
                _clientToEdit = clientAttributes.ClientToEdit;
                // For example, editing the client whose Id is DefaultGuid makes IsDefault true, so
                // DisplayDelete becomes false and EnterClientNameCommand cannot execute.
                IsDefault = EConstants.DefaultGuid == _clientToEdit.Id;
                // Edits go to the copy, so _clientToEdit keeps the old name that Save compares
                // against.
                TempClient = _clientToEdit.ShallowCopy();
                break;
        }

        await base.OnAttributesReceived(attributes);
    }

    public override Task OnAppearingAsync()
    {
        // Runs in the background so appearing is not held up by the dialog; failures are passed to
        // ThrowsExceptionOnMainThread.
        Task.Run(async () =>
        {
            if (!IsConnectedAsMaster && !_viewOnlyAlertDisplayed)
            {
                // The flag is set before awaiting the alert, so an appearance while the alert is
                // still open does not show a second one.
                _viewOnlyAlertDisplayed = true;
                await _userDialogs.AlertAsync(
                    new AlertConfig
                    {
                        Title = ResourceStrings.ChangesWillBeQueued,
                        Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
                    }
                );
            }
        }).ThrowsExceptionOnMainThread();

        return base.OnAppearingAsync();
    }

    [RelayCommand(CanExecute = nameof(IsClientValid))]
    private async Task Save()
    {
        try
        {
            if (IsClientEditMode)
            {
                // Only a name change produces an Edit operation; with the same name nothing new is
                // added and the page just navigates back with the copy.
                if (_clientToEdit.Name != TempClient.Name)
                {
                    TempClient.LastModifiedDate = DateTime.UtcNow;
                    _farmOperations.Add(
                        new FarmOperation(FarmOperationType.Edit, TempClient)
                    );
                }

                if (_farmOperations.Any())
                    await _pendingOperationManager.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());

                // Returns the edited copy, not _clientToEdit, to the previous page.
                await NavigateBackAsync(TempClient, false);
            }
            else
            {
                // The new client gets a fresh Guid and a timestamp here and takes only its name
                // from the form.
                var clientToAdd = new Client
                {
                    Id = Guid.NewGuid(),
                    Name = TempClient.Name,
                    LastModifiedDate = DateTime.UtcNow
                };
                _farmOperations.Add(new FarmOperation(FarmOperationType.Add, clientToAdd));
                if (_farmOperations.Any())
                    await _pendingOperationManager.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());

                await NavigateBackAsync(clientToAdd, false);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so a failed save leaves the page open without a
            // message to the user.
            _logger.Error($"[AddClient] Error while saving client form action: {ex}");
            Console.WriteLine($"[AddClient] Error while saving client form action: {ex}");
        }
    }

    [RelayCommand]
    private async Task Delete()
    {
        var deletingActiveClient = false;

        // Uses the active field's own parent chain when it has one; otherwise looks the field up
        // by id in master data. With no active field, or none with that id, the id resolves to null.
        var activeClientId = _activeFarmObjects?.ActiveField?.ParentFarm != null
                ? _activeFarmObjects.ActiveField.ParentFarm?.ParentClient?.Id
                : _masterDataManager.FarmInfo.Fields.FirstOrDefault(field => field.Id == _activeFarmObjects?.ActiveField?.Id)?.ParentFarm?.ParentClient?.Id;
        // In edit mode this id equals _clientToEdit.Id because TempClient is its shallow copy.
        var clientToDeleteId = TempClient?.Id;



        // With no resolvable active client the id is null and never equals the client's own id, so
        // the delete is not blocked.
        deletingActiveClient = activeClientId == clientToDeleteId; // If active field is in client being deleted
        // In add mode the command does nothing, matching DisplayDelete being false there.
        if (IsClientEditMode)
        {
            if (deletingActiveClient)
            {
                await _userDialogs.AlertAsync(
                    new AlertConfig
                    {
                        Title = ResourceStrings.CannotDeleteActiveClient,
                        Message = ResourceStrings.CannotDeleteActiveClientMessage
                    }
                );
            }
            else if (
                await _userDialogs.ConfirmAsync(
                    new ConfirmConfig
                    {
                        Title = ResourceStrings.DeleteClient,
                        Message = ResourceStrings.ConfirmDeleteClient,
                        OkText = ResourceStrings.DeleteClient,
                        CancelText = ResourceStrings.Cancel
                    }
                )
            )
            {
                // Each farm's fields are queued before the farm, and the client last, so children
                // always precede their parent. Example: a client with two farms of one field each
                // queues field, farm, field, farm, client, five operations in all.
                foreach (var farm in _masterDataManager.FarmInfo.Farms.Where(farm => farm.ParentId == TempClient.Id))
                {
                    foreach (var field in _masterDataManager.FarmInfo.Fields.Where(field => field.ParentId == farm.Id))
                    {
                        _farmOperations.Add(new FarmOperation(FarmOperationType.Delete, field));
                        _logger.Info("Deleting Field: " + field);
                    }
                    _farmOperations.Add(new FarmOperation(FarmOperationType.Delete, farm));
                    _logger.Info("Deleting Farm: " + farm);
                }
                _farmOperations.Add(new FarmOperation(FarmOperationType.Delete, _clientToEdit));
                _logger.Info("Deleting Client: " + _clientToEdit);

                await _pendingOperationManager.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());

                // Navigates back without a result, unlike Save.
                await NavigateBackAsync();
            }
        }
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await NavigateBackAsync();
    }

    [RelayCommand(CanExecute = nameof(NotIsDefault))]
    private async Task EnterClientName()
    {
        // The prompt starts with the current name and caps input at 31 characters.
        var ret = await _userDialogs.PromptAsync(
            new PromptConfig
            {
                Title = ResourceStrings.EnterNewClientName,
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.Name,
                MaxLength = 31,
                Text = TempClient.Name
            }
        );

        // Cancelling leaves the name unchanged; an invalid entry shows an alert and also keeps the
        // old name.
        if (ret.Ok)
        {
            if (Verify.Name(ret.Text))
            {
                TempClient.Name = ret.Text;
                // Needed because the name was changed in place on TempClient, which raises no
                // change notification for IsClientValid.
                SaveCommand.NotifyCanExecuteChanged();
            }
            else
            {
                _userDialogs.Alert(ResourceStrings.InvalidClientName);
            }
        }
    }
}
