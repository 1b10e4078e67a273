/*
 * Runs the form for adding or editing a field and choosing its parent client and farm. The
 * attributes received on navigation pick add or edit mode, set up the working copy in TempField,
 * and fill SelectedClient and SelectedFarm. Prompt and action-sheet commands then change those
 * values, and Save can run only while IsFieldValid holds. Save and Delete turn the result into
 * farm operations, queue them with the pending operation manager, and navigate back. When
 * IsDefault is true, the name and parent pickers are locked and the delete button is hidden.
 */
using Acr.UserDialogs;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using TormeVan.Maui.Features.FieldOperations.Models;
using TormeVan.Maui.Utils.Mvvm;

using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;

using Field = TormeVan.Farm.FarmObjects.Field;

namespace TormeVan.Maui.Features.FieldOperations.Pages
{
    public partial class FieldFormPageViewModel : BasePageViewModel
    {
        // Fields
        [ObservableProperty, NotifyPropertyChangedFor(nameof(NotIsDefault)), NotifyPropertyChangedFor(nameof(DisplayDelete)), NotifyCanExecuteChangedFor(nameof(SelectParentClientCommand)), NotifyCanExecuteChangedFor(nameof(SelectParentFarmCommand)), NotifyCanExecuteChangedFor(nameof(EnterFieldNameCommand))]
        private bool _isDefault;

        /// <summary>
        /// True when an existing field is being edited. It chooses between the Modify and Add paths
        /// in Save, decides whether Delete queues anything, and feeds DisplayDelete.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayDelete))]
        private bool _isFieldEditMode;

        /// <summary>
        /// The working copy that the prompts change. Setting Name or Area on it does not reassign
        /// the property, so the prompts call SaveCommand.NotifyCanExecuteChanged themselves.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(IsFieldValid))]
        private Field _tempField;

        /// <summary>
        /// This property does not notify SaveCommand when it changes, so Save is re-evaluated only
        /// when SelectedFarm changes or a prompt notifies it.
        /// </summary>
        [ObservableProperty]
        private Client _selectedClient;

        /// <summary>
        /// Re-evaluates Save on every change, including when ParentClientSelected sets it to null
        /// after the client changes.
        /// </summary>
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private TormeVan.Farm.FarmObjects.Farm _selectedFarm;


        /// <summary>
        /// Holds the field passed in for editing and is null in add mode. Save compares TempField
        /// against it, and Delete queues it as the operation's target.
        /// </summary>
        private Field? _fieldToEdit;
        private readonly global::Common.Logging.ILog _logger;
        private readonly IUserDialogs _userDialogs;
        private readonly IOperationModeManager _operationModeManager;
        private readonly IPendingOperationManager _pendingOperationManager;
        private readonly TormeVan.Core.Master.IMasterDataManager _masterDataManager;
        private readonly IActiveFarmObjects _activeFarmObjects;

        public IUnitSettings UnitSettings { get; }

        /// <summary>
        /// Compares Ids through null-conditional access. If there is no active field and TempField
        /// is null, the result is null == null, which is true.
        /// </summary>
        private bool IsActiveField
        {
            get
            {
                return _activeFarmObjects.ActiveField?.Id == TempField?.Id;
            }
        }
        /// <summary>
        /// The CanExecute source for the name, client and farm commands. IsDefault notifies those
        /// commands whenever it changes.
        /// </summary>
        private bool NotIsDefault
        {
            get
            {
                return !IsDefault;
            }
        }

        /// <summary>
        /// Hide delete button when dealing with a field that is default.
        /// </summary>
        public bool DisplayDelete => !IsDefault && IsFieldEditMode;

        /// <summary>
        /// A missing area counts as 0 acres, and a missing client or farm is passed to Verify as
        /// InvalidGuid. The result is used as Save's CanExecute.
        /// </summary>
        private bool IsFieldValid
        {
            get
            {
                if (TempField is not null &&
                    TormeVan.Farm.Verify.Name(TempField?.Name) &&
                    TormeVan.Farm.Verify.AreaAcreas(TempField?.Area?.Acres ?? 0) &&
                    TormeVan.Farm.Verify.ParentClient(SelectedClient?.Id ?? TormeVan.Common.EConstants.InvalidGuid, SelectedClient) &&
                    TormeVan.Farm.Verify.ParentFarm(SelectedFarm?.Id ?? TormeVan.Common.EConstants.InvalidGuid, SelectedFarm))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Collects the operations that Save or Delete builds. The whole list is queued in one
        /// call, and Save passes its first entry back when it navigates.
        /// </summary>
        private List<FarmOperation> _farmOperations = [];

        public FieldFormPageViewModel(global::Common.Tools.ILogProvider logProvider, IUserDialogs dialogs, IPendingOperationManager pendingOperationManager, TormeVan.Core.Master.IMasterDataManager masterDataManager, IActiveFarmObjects activeFarmObjects, IUnitSettings unitSettings, BasePageService basePageService, IOperationModeManager operationModeManager) : base(basePageService)
        {
            _logger = logProvider.GetLogger<FieldFormPageViewModel>();
            _userDialogs = dialogs;
            _operationModeManager = operationModeManager;
            _pendingOperationManager = pendingOperationManager;
            _masterDataManager = masterDataManager;
            _activeFarmObjects = activeFarmObjects;
            UnitSettings = unitSettings;
        }

        /// <summary>
        /// Attributes of any other type go straight to the base handler. In both modes the base
        /// handler is still called after this state is set.
        /// </summary>
        protected override Task OnAttributesReceived(object attributes)
        {
            if (attributes is not FieldFormPageViewModelAttributes receivedAttributes)
            {
                return base.OnAttributesReceived(attributes);
            }

            switch (receivedAttributes.Action)
            {
                case Enums.FieldOperationFormPageViewModelAction.Add:
                    IsFieldEditMode = false;
                    _fieldToEdit = null;
                    IsDefault = false;

                    TempField = new Field();

                    // In add mode the parent farm comes from the ParentId in the attributes, and
                    // the client is then found through that farm's ParentId.
                    TormeVan.Farm.FarmObjects.Farm? parentFarm = _masterDataManager.FarmInfo.Farms.FirstOrDefault(f => f.Id == receivedAttributes.ParentId);

                    if (parentFarm is not null)
                    {
                        SelectedClient = _masterDataManager.FarmInfo.Clients.FirstOrDefault(c => c.Id == parentFarm.ParentId);
                        SelectedFarm = parentFarm;
                    }
                    else
                    {
                        // When no farm matches, the code falls back to the default client and
                        // farm. First throws InvalidOperationException if no entry has
                        // DefaultGuid.
                        _logger.Warn($"Farm {receivedAttributes.ParentId} not found. Setting defaults.");
                        SelectedClient = _masterDataManager.FarmInfo.Clients.First(c => c.Id.Equals(EConstants.DefaultGuid));
                        SelectedFarm = _masterDataManager.FarmInfo.Farms.First(c => c.Id.Equals(EConstants.DefaultGuid));
                    }
                    break;
                case Enums.FieldOperationFormPageViewModelAction.Edit:
                    IsFieldEditMode = true;
                    _fieldToEdit = receivedAttributes.FieldToEdit;
                    // Editing the field whose Id is DefaultGuid sets IsDefault, which locks the
                    // name and parent pickers and hides delete.
                    IsDefault = EConstants.DefaultGuid == _fieldToEdit.Id;
                    TempField = _fieldToEdit.ShallowCopy();
                    // Both selections are read from the copy's parent farm, so the pickers open on
                    // the field's current client and farm.
                    SelectedClient = TempField.ParentFarm.ParentClient;
                    SelectedFarm = TempField.ParentFarm;
                    break;
            }
            return base.OnAttributesReceived(attributes);
        }

        /// <summary>
        /// In edit mode a Modify operation is added only when the name, the area or the parent farm
        /// Id differs from _fieldToEdit. For example, changing only the farm makes ParentId differ
        /// from SelectedFarm.Id, which queues Modify. When nothing changed, no operation is added
        /// and navigation receives null.
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsFieldValid))]
        private async Task Save()
        {
            if (IsFieldEditMode)
            {
                if (_fieldToEdit.Name != TempField.Name || _fieldToEdit.Area != TempField.Area || _fieldToEdit.ParentId != SelectedFarm.Id)
                {
                    // The chosen farm is attached before the timestamp is set and the copy is
                    // queued.
                    TempField.SetParentFarm(SelectedFarm);

                    TempField.LastModifiedDate = DateTime.UtcNow;
                    _farmOperations.Add(new FarmOperation(FarmOperationType.Modify, TempField));
                }
            }
            else
            {
                // Add mode builds a new Field with a fresh Guid and copies the name and area into
                // it, instead of queuing TempField itself.
                Field newField = new()
                {
                    Id = Guid.NewGuid(),
                    Name = TempField.Name,
                    Area = TempField.Area,
                    LastModifiedDate = DateTime.UtcNow
                };
                newField.SetParentFarm(SelectedFarm);

                _farmOperations.Add(new FarmOperation(FarmOperationType.Add, newField));
            }

            // Skips queuing when the list is empty.
            if (_farmOperations.Any())
            {
                await _pendingOperationManager.QueueOperations([.. _farmOperations.Cast<IPendingOperation>()]);
            }

            await NavigateBackAsync(_farmOperations.FirstOrDefault());
        }

        [RelayCommand] 
        private async Task Delete()
        {
            // Refuses to delete the field that is currently active and only shows an alert. In add
            // mode this check is skipped, so the confirm dialog is still shown.
            if (IsFieldEditMode && IsActiveField)
            {
                await _userDialogs.AlertAsync(new AlertConfig { Title = ResourceStrings.CannotDeleteActiveField, Message = ResourceStrings.CannotDeleteActiveFieldMessage });
            }

            else if (await _userDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = ResourceStrings.DeleteField,
                Message = ResourceStrings.ConfirmDeleteField,
                OkText = ResourceStrings.DeleteField,
                CancelText = ResourceStrings.Cancel
            }))
            {
                // Confirming in add mode queues nothing and just navigates back, which discards
                // the form.
                if (IsFieldEditMode)
                {
                    _farmOperations.Add(new FarmOperation(FarmOperationType.Delete, _fieldToEdit));
                    _logger.Info("Deleting Field: " + _fieldToEdit);

                    await _pendingOperationManager.QueueOperations([.. _farmOperations.Cast<IPendingOperation>()]);
                }

                await NavigateBackAsync();
            }
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await NavigateBackAsync();
        }

        [RelayCommand(CanExecute = nameof(NotIsDefault))]
        private async Task EnterFieldName()
        {
            // The prompt is prefilled with the current name and allows 64 characters. Cancelling
            // leaves TempField unchanged.
            PromptResult result = await _userDialogs.PromptAsync(new PromptConfig
            {
                Title = ResourceStrings.EnterNewFieldName,
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.Name,
                MaxLength = 64,
                Text = TempField.Name
            });

            if (result.Ok)
            {
                if (TormeVan.Farm.Verify.Name(result.Text))
                {
                    TempField.Name = result.Text;
                    SaveCommand.NotifyCanExecuteChanged();
                }
                else
                {
                    // An invalid name only shows an alert, and the previous name is kept.
                    _userDialogs.Alert(ResourceStrings.InvalidFieldName);
                }
            }
        }

        [RelayCommand]
        private async Task EnterFieldArea()
        {
            // The title shows the selected area unit. The current acres are converted to that unit
            // and shown with three decimals, for example 1,234.500.
            PromptResult result = await _userDialogs.PromptAsync(new PromptConfig
            {
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.Decimal,
                Title = ResourceStrings.EnterNewFieldArea + "( " + UnitSettings.GetFriendlyString(UnitSettings.AreaUnit) + ")",
                Text = $"{UnitManager.ConvertToSelectedArea(TempField.Area.Acres):#,##0.000}",
            });

            if (result.Ok)
            {
                // If the text does not parse, newArea keeps the Acres value that new AreaData()
                // gives it, and that value then goes through Verify.
                AreaData newArea = new();
                if (double.TryParse(result.Text, out double areaValue))
                {
                    // The entry is converted from the selected unit to acres and rounded to one
                    // decimal, so 12.34 acres is stored as 12.3.
                    newArea.Acres = Math.Round(UnitManager.ConvertSelectedAreaUnitToUnit(areaValue, AreaUnit.ac), 1);
                }

                if (TormeVan.Farm.Verify.AreaAcreas(newArea.Acres))
                {
                    TempField.Area = newArea;
                    SaveCommand.NotifyCanExecuteChanged();
                }
                else
                {
                    // The limits in the alert are FIELD_MIN_ACRES and FIELD_MAX_ACRES converted
                    // into the selected unit, followed by that unit's name.
                    await _userDialogs.AlertAsync(String.Format(ResourceStrings.InvalidFieldArea, UnitManager.ConvertToSelectedArea(EConstants.FIELD_MIN_ACRES), UnitManager.ConvertToSelectedArea(EConstants.FIELD_MAX_ACRES), UnitSettings.AreaUnit.ToString(true)));
                }
            }
        }

        [RelayCommand(CanExecute = nameof(NotIsDefault))]
        private void SelectParentFarm()
        {
            // Offers only the farms whose ParentId equals the selected client's Id. Each option
            // calls ParentFarmSelected with its own farm.
            _userDialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectFarm,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel),
                Options = [.. _masterDataManager.FarmInfo.Farms.Where(farm => farm.ParentId == SelectedClient.Id).Select(farm => new ActionSheetOption(farm.Name, () => ParentFarmSelected(farm)))]
            });
        }

        [RelayCommand(CanExecute = nameof(NotIsDefault))]
        private void SelectParentClient()
        {
            // Lists every client. Each option calls ParentClientSelected with its own client.
            _userDialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectClient,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel),
                Options = [.. _masterDataManager.FarmInfo.Clients.Select(client => new ActionSheetOption(client.Name, () => ParentClientSelected(client)))]
            });
        }

        /// <summary>
        /// A null farm is checked as InvalidGuid. Only a non-null farm that passes Verify replaces
        /// SelectedFarm; a farm that fails Verify shows an alert.
        /// </summary>
        private void ParentFarmSelected(TormeVan.Farm.FarmObjects.Farm? farm)
        {
            if (TormeVan.Farm.Verify.ParentFarm(farm?.Id ?? EConstants.InvalidGuid, farm))
            {
                if (farm is not null)
                {
                    SelectedFarm = farm;
                }
            }
            else
            {
                _userDialogs.Alert(ResourceStrings.InvalidFarm);
            }
        }

        /// <summary>
        /// A null client is checked as InvalidGuid, and a client that fails Verify shows an alert.
        /// Picking the client that is already selected keeps the current farm.
        /// </summary>
        private void ParentClientSelected(Client? client)
        {
            if (TormeVan.Farm.Verify.ParentClient(client?.Id ?? EConstants.InvalidGuid, client))
            {
                if (client is not null)
                {
                    // Changing the client clears SelectedFarm, so a farm of the new client has to
                    // be picked before saving.
                    if (SelectedClient?.Id != client.Id)
                    {
                        SelectedFarm = null!;
                    }
                    SelectedClient = client;
                }
            }
            else
            {
                _userDialogs.Alert(ResourceStrings.InvalidClient);
            }
        }
    }
}
