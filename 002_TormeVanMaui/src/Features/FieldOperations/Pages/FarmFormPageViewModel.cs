/*
 * Drives a form for adding or editing a farm, turning the user's edits into pending operations
 * that are queued rather than applied directly. Navigation attributes choose Add or Edit mode and
 * seed a working copy (TempFarm) and a selected client, which the prompt and action sheet commands
 * then change. Save compares the copy with the original and queues a Modified or New operation.
 * Delete queues Deleted operations for the farm's fields and then the farm. Both use the shared
 * _farmOperations list and navigate back afterwards, and the default farm cannot be renamed,
 * reparented or deleted.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Maui.Features.TruckOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Master;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;

using Acr.UserDialogs;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class FarmFormPageViewModel : BasePageViewModel
{
	private readonly IPendingOperationManager _pendingOperationManager;
	private readonly IMasterDataManager _masterDataManager;
	private readonly IActiveFarmObjects _activeFarmObjects;
	private readonly IOperationModeManager _operationModeManager;

	/// <summary>
	/// This one flag controls whether the rename and reparent commands can run and whether Delete
	/// is shown.
	/// </summary>
	[ObservableProperty, NotifyPropertyChangedFor(nameof(NotIsDefault)), NotifyCanExecuteChangedFor(nameof(EnterFarmNameCommand)), NotifyCanExecuteChangedFor(nameof(SelectParentClientCommand)), NotifyPropertyChangedFor(nameof(DisplayDelete))]
	private bool _isDefault;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayDelete))]
	private bool _isFarmEditMode;

	/// <summary>
	/// TempFarm is the copy the form edits. Assigning a new instance re-evaluates IsFarmValid and
	/// Save, but changing its name in place does not.
	/// </summary>
	[ObservableProperty, NotifyPropertyChangedFor(nameof(IsFarmValid))]
	[NotifyCanExecuteChangedFor(nameof(SaveCommand))]
	private TormeVan.Farm.FarmObjects.Farm _tempFarm;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(IsFarmValid))]
	[NotifyCanExecuteChangedFor(nameof(SaveCommand))]
	private Client _selectedClient;

	/// <summary>
	/// Delete is shown only when editing an existing farm that is not the default.
	/// </summary>
	public bool DisplayDelete => !IsDefault && IsFarmEditMode;
	private bool NotIsDefault => !IsDefault;

	/// <summary>
	/// A null client is checked with EConstants.InvalidGuid as its id, so Save stays disabled until
	/// a client passes Verify.ParentClient.
	/// </summary>
	private bool IsFarmValid => TempFarm is not null
		&& Verify.Name(TempFarm.Name)
		&& Verify.ParentClient(SelectedClient?.Id ?? EConstants.InvalidGuid, SelectedClient);

	/// <summary>
	/// Save and Delete fill this list and hand it to the pending operation manager as one batch.
	/// </summary>
	private List<FarmOperation> _farmOperations;
	private TormeVan.Farm.FarmObjects.Farm? _farmToEdit;
	/// <summary>
	/// Limits the queued-changes alert to once per view model instance, even if the page appears
	/// again.
	/// </summary>
	private bool _viewOnlyAlertDisplayed;

	private ILog _logger;
	private IUserDialogs _dialogs;

	public FarmFormPageViewModel(
		ILogProvider logProvider,
		IUserDialogs dialogs,
		IPendingOperationManager pendingOperationManager,
		IMasterDataManager masterDataManager,
		IActiveFarmObjects activeFarmObjects,
		BasePageService basePageService,
		IOperationModeManager operationModeManager)
		: base(basePageService)
	{
		_pendingOperationManager = pendingOperationManager;
		_masterDataManager = masterDataManager;
		_activeFarmObjects = activeFarmObjects;
		_operationModeManager = operationModeManager;
		_farmOperations = new List<FarmOperation>();

		_logger = logProvider.GetLogger<FarmFormPageViewModel>();
		_dialogs = dialogs;
	}

	protected virtual bool IsConnectedAsMaster => _operationModeManager.IsConnectedAsMaster;

	public override Task OnAppearingAsync()
	{
		// The alert runs on a separate task, so OnAppearingAsync returns without waiting for the
		// user to dismiss it.
		Task.Run(async () =>
		{
			if (!IsConnectedAsMaster && !_viewOnlyAlertDisplayed)
			{
				// The flag is set before the alert is awaited, so an appearance while the alert is
				// open does not show a second one.
				_viewOnlyAlertDisplayed = true;
				await _dialogs.AlertAsync(new AlertConfig
				{
					Title = ResourceStrings.ChangesWillBeQueued,
					Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster,
				});
			}
		}).ThrowsExceptionOnMainThread();

		return base.OnAppearingAsync();
	}

	protected override Task OnAttributesReceived(object attributes)
	{
		// Any other attribute type goes straight to the base class and leaves the form state
		// unchanged.
		if (attributes is not FarmFormPageViewModelAttributes farmFormPageViewModelAttributes)
		{
			return base.OnAttributesReceived(attributes);
		}

		switch (farmFormPageViewModelAttributes.Action)
		{
			case FieldOperationFormPageViewModelAction.Add:
				IsFarmEditMode = false;
				_farmToEdit = null;
				IsDefault = false;
				// A new farm starts with an empty name, so Save stays disabled until a valid name
				// is entered.
				TempFarm = new TormeVan.Farm.FarmObjects.Farm() { Name = string.Empty };

				// If ParentId matches no client, the default client is used instead. First throws
				// if no client has DefaultGuid.
				var parentClient = (_masterDataManager.FarmInfo.Clients).FirstOrDefault((c) => c.Id == farmFormPageViewModelAttributes.ParentId);

				if (parentClient is not null)
				{
					// Setting SelectedClient runs OnSelectedClientChanged, which attaches the
					// client to TempFarm. TempFarm must therefore be assigned first.
					SelectedClient = parentClient;
				}
				else
				{
					_logger.Warn($"Client {farmFormPageViewModelAttributes.ParentId} not found. Setting default.");
					SelectedClient = _masterDataManager.FarmInfo.Clients.First((c) => c.Id.Equals(EConstants.DefaultGuid));
				}

				break;

			case FieldOperationFormPageViewModelAction.Edit:
				IsFarmEditMode = true;
				_farmToEdit = farmFormPageViewModelAttributes.FarmToEdit;
				IsDefault = (EConstants.DefaultGuid == _farmToEdit.Id);
				// Edits go to the copy, so _farmToEdit keeps the original values that Save
				// compares against and Delete queues.
				TempFarm = _farmToEdit.ShallowCopy();
				SelectedClient = TempFarm.ParentClient;

				break;
		}

		return base.OnAttributesReceived(attributes);
	}

	partial void OnSelectedClientChanged(Client value)
	{
		// Keeps the copy's parent in step with the picker. The null check covers a client that is
		// set before any copy exists.
		TempFarm?.SetParentClient(value);
	}

	[RelayCommand(CanExecute = nameof(IsFarmValid))]
	private async Task Save()
	{
		if (IsFarmEditMode)
		{
			// A Modified operation is queued only if the name or parent differs. With neither
			// changed, nothing is queued and the page navigates back with null.
			if (_farmToEdit!.Name != TempFarm.Name ||
				(_farmToEdit!.ParentId != SelectedClient.Id))
			{
				TempFarm.SetParentClient(SelectedClient);
				TempFarm.LastModifiedDate = DateTime.UtcNow;

				_farmOperations.Add(new FarmOperation(FarmOperationType.Modified, TempFarm));
			}
		}
		else
		{
			// Only the name comes from the copy. The new farm gets a fresh Guid and the current
			// UTC time.
			var newFarm = new TormeVan.Farm.FarmObjects.Farm()
			{
				Name = TempFarm.Name,
				Id = Guid.NewGuid(),
				LastModifiedDate = DateTime.UtcNow,
			};

			newFarm.SetParentClient(SelectedClient);

			_farmOperations.Add(new FarmOperation(FarmOperationType.New, newFarm));
		}

		if (_farmOperations.Count > 0)
		{
			await _pendingOperationManager.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());
		}

		await NavigateBackAsync(_farmOperations.FirstOrDefault());
	}

	[RelayCommand]
	private async Task Delete()
	{
		bool deletingActiveFarm = false;
		// If the active field carries its parent farm, that farm is compared directly. Otherwise
		// the field is looked up in master data to find its parent.
		if (_activeFarmObjects?.ActiveField?.ParentFarm != null)
		{
			deletingActiveFarm = _activeFarmObjects.ActiveField.ParentFarm?.Id == TempFarm?.Id;
		}
		else
		{
			deletingActiveFarm = _masterDataManager.FarmInfo.Fields.FirstOrDefault(field => field.Id == _activeFarmObjects?.ActiveField?.Id)?.ParentFarm?.Id == TempFarm?.Id;
		}

		if (IsFarmEditMode)
		{
			// The active farm cannot be deleted: the user sees an alert and nothing is queued.
			if (deletingActiveFarm)
			{
				await _dialogs.AlertAsync(new AlertConfig
				{
					Title = ResourceStrings.CannotDeleteActiveFarm,
					Message = ResourceStrings.CannotDeleteActiveFarmMessage
				});

				return;
			}

			if (await _dialogs.ConfirmAsync(new ConfirmConfig()
			{
				Title = ResourceStrings.DeleteFarm,
				Message = ResourceStrings.ConfirmDeleteFarm,
				OkText = ResourceStrings.DeleteFarm,
				CancelText = ResourceStrings.Cancel
			}))
			{
				// Each child field is queued as Deleted ahead of the farm in the same batch.
				foreach (var f in _masterDataManager.FarmInfo.Fields.Where(f => f.ParentId == TempFarm!.Id))
				{
					_farmOperations.Add(new FarmOperation(FarmOperationType.Deleted, f));
					_logger.Info("Deleting Field: " + f);
				}

				// The original farm is queued here, not the edited copy.
				_farmOperations.Add(new FarmOperation(FarmOperationType.Deleted, _farmToEdit!));
				_logger.Info("Deleting Farm: " + _farmToEdit);

				await _pendingOperationManager.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());
				await NavigateBackAsync(null);
			}
		}
	}

	/// <summary>
	/// Nothing is queued, so changes to TempFarm are dropped.
	/// </summary>
	[RelayCommand]
	private async Task Cancel() => await NavigateBackAsync(null);

	[RelayCommand(CanExecute = nameof(NotIsDefault))]
	private async Task EnterFarmName()
	{
		// The prompt starts with the current name, and input is limited to 31 characters.
		var result = await _dialogs.PromptAsync(new PromptConfig
		{
			Title = ResourceStrings.EnterNewFarmName,
			OkText = ResourceStrings.Save,
			CancelText = ResourceStrings.Cancel,
			IsCancellable = true,
			InputType = InputType.Name,
			MaxLength = 31,
			Text = TempFarm.Name
		});

		if (result.Ok)
		{
			if (Verify.Name(result.Text))
			{
				// Changing the name in place raises no change for TempFarm, so Save's CanExecute
				// is refreshed by hand.
				TempFarm.Name = result.Text;
				SaveCommand.NotifyCanExecuteChanged();
			}
			else
			{
				_dialogs.Alert(ResourceStrings.InvalidFarmName);
			}
		}
	}

	[RelayCommand(CanExecute = nameof(NotIsDefault))]
	private void SelectParentClient()
	{
		// Each client becomes one option, and choosing it calls ParentClientSelected with that
		// client.
		_dialogs.ActionSheet(new ActionSheetConfig()
		{
			Title = ResourceStrings.SelectClient,
			Cancel = new(ResourceStrings.Cancel),
			Options = _masterDataManager.FarmInfo.Clients.Select((client) => new ActionSheetOption(client.Name, () => ParentClientSelected(client))).ToList()
		});
	}

	private void ParentClientSelected(Client client)
	{
		// The chosen client is checked again. An invalid one shows an alert and leaves
		// SelectedClient as it was.
		if (Verify.ParentClient(client?.Id ?? EConstants.InvalidGuid, client))
		{
			if (client is not null)
			{
				SelectedClient = client;
			}
		}
		else
		{
			_dialogs.Alert(ResourceStrings.InvalidClient);
		}
	}
}
