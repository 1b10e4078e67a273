/*
 * Lets the user pick a CSV file, shows its parsed field rows with all of them selected, and on
 * save turns the selected rows into client, farm and field add operations queued with the pending
 * operation manager. Importing fills Fields and SelectedFields, and each selection change goes
 * through the handler hooked in OnAppearingAsync to refresh CanSave and the save command's enabled
 * state. Saving reuses clients matched by name and farms matched by client-and-farm name pair
 * through two dictionaries that, like the operation list, keep their contents until reset. Reset
 * clears that state when rows are shown, or leaves the page when none are.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Core.Exceptions;
using TormeVan.Core.Integrations.Csv;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Field = TormeVan.Core.Integrations.Csv.Field;
using FarmField = TormeVan.Farm.FarmObjects.Field;

namespace TormeVan.Maui.Features.Imports.Pages
{
    // The farm records, not the CSV rows of the same names (nor the TormeVan.Farm namespace).
    using Client = TormeVan.Farm.FarmObjects.Client;
    using Farm = TormeVan.Farm.FarmObjects.Farm;

    public partial class CsvFileImportPageViewModel : BasePageViewModel
    {
        [ObservableProperty] private bool _isBusy;

        /// <summary>
        /// Keyed by the row's client name, so rows sharing a client name get one Client record and
        /// one add operation; because it is cleared only by reset, a later save reuses clients
        /// created by an earlier one.
        /// </summary>
        private readonly Dictionary<string, Client> _addedClientDictionary = new();
        /// <summary>
        /// Keyed by the pair (client name, farm name), so ("A", "North") and ("B", "North") give
        /// two separate Farm records.
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, Farm> _addedFarmDictionary = new();
        /// <summary>
        /// Cleared only by reset, so every operation added here is queued again on each save made
        /// from this instance until then.
        /// </summary>
        private readonly List<FarmOperation> _farmOperations = new();
        /// <summary>
        /// Keeps the queued-changes alert to at most one showing per view model instance, however
        /// often the page appears.
        /// </summary>
        private bool _viewOnlyAlertDisplayed;
        private ILog _logger;
        private readonly IUserDialogs _userDialogs;
        private readonly IPendingOperationManager _pendingOperationManager;
        private readonly IImportService _importService;

        public ObservableCollection<Field> Fields { get; }
        public ObservableCollection<object> SelectedFields { get; }

        private bool IsConnectedAsMaster => OperationModeManager.IsConnectedAsMaster;
        /// <summary>
        /// Drives the save command's CanExecute; its change notification is raised from the
        /// SelectedFields handler, not by the property itself.
        /// </summary>
        public bool CanSave => SelectedFields.Count > 0;

        public CsvFileImportPageViewModel(ILogProvider logProvider, IUserDialogs userDialogs,
            IPendingOperationManager pendingOperationManager, IImportService importService,
            BasePageService basePageService) : base(basePageService)
        {
            _userDialogs = userDialogs;
            _logger = logProvider.GetLogger<CsvFileImportPageViewModel>();
            _pendingOperationManager = pendingOperationManager;
            _importService = importService;

            _viewOnlyAlertDisplayed = false;
            Fields = new ObservableCollection<Field>();
            SelectedFields = new ObservableCollection<object>();
        }

        public override Task OnAppearingAsync()
        {
            // The task is not awaited, so appearing continues without waiting for the user to
            // dismiss the dialog.
            Task.Run(async () =>
            {
                if (!IsConnectedAsMaster && !_viewOnlyAlertDisplayed)
                {
                    // Set before the await, so an appearance while the dialog is still open does
                    // not show it a second time.
                    _viewOnlyAlertDisplayed = true;
                    await _userDialogs.AlertAsync(new AlertConfig()
                    {
                        Title = ResourceStrings.ChangesWillBeQueued,
                        Message = ResourceStrings.ChangesQueuedAndAppliedAsMaster
                    });
                }
            }).ThrowsExceptionOnMainThread();

            // Without this hook, CanSave and the save command would not update when an import
            // fills or clears the selection.
            SelectedFields.CollectionChanged += SelectedFields_CollectionChanged;
            return base.OnAppearingAsync();
        }

        [RelayCommand]
        private async Task ImportFarmDataFromFile()
        {
            // Only iOS (type identifiers) and Android (MIME types) get CSV filters; no other
            // platform has an entry.
            var customFileType = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.iOS, new[] { "public.text", ".csv" } },
                    { DevicePlatform.Android, new[] { "text/comma-separated-values", "text/csv" } }
                });

            // Set before the picker opens. A cancelled pick returns null and reaches the reset
            // below, and a picked file resets it in the finally block.
            IsBusy = true;
            var results = await FilePicker.PickAsync(new PickOptions
            {
                PickerTitle = ResourceStrings.ImportCsv,
                FileTypes = customFileType,
            });

            if (results != null)
            {
                try
                {
                    // Both the visible rows and the selection from an earlier file are cleared here.
                    Fields.Clear();
                    SelectedFields.Clear();

                    await using var fileStream = await results.OpenReadAsync();
                    // A bad header surfaces as InvalidCsvImportHeaderException, handled below; any
                    // other exception leaves this method, with IsBusy still reset by the finally
                    // block.
                    var fields = _importService.GetFieldsWithFarmAndClient(fileStream);
                    foreach (var field in fields)
                    {
                        Fields.Add(field);
                        // Every parsed row starts selected, and each Add raises CollectionChanged,
                        // so saving is enabled as soon as one row is added.
                        SelectedFields.Add(field);
                    }
                }
                catch (InvalidCsvImportHeaderException e)
                {
                    // After a half-second pause, the header error message is shown and the page
                    // navigates back.
                    await Task.Delay(500);
                    await _userDialogs.AlertAsync(new AlertConfig()
                    {
                        Title = ResourceStrings.ProblemReadingFile,
                        Message = e.Message
                    });
                    await NavigateBackAsync();
                }
                finally
                {
                    IsBusy = false;
                }
            }

            IsBusy = false;
        }

        [RelayCommand]
        private async Task ResetFarmDataSample()
        {
            // With rows shown, this discards them together with the accumulated operations and
            // name dictionaries, so the next save starts fresh; with no rows it leaves the page.
            if (Fields.Any())
            {
                Fields.Clear();
                SelectedFields.Clear();
                _farmOperations.Clear();
                _addedClientDictionary.Clear();
                _addedFarmDictionary.Clear();
            }
            else
            {
                await NavigateBackAsync();
            }
        }

        [RelayCommand(CanExecute = nameof(CanSave))]
        private async Task SaveFarmData()
        {
            // The selection is copied to a list before the loop; the cast relies on the import
            // adding only Field rows to SelectedFields.
            foreach (var selectedField in SelectedFields.Cast<Field>().ToList())
            {
                // Example: rows (Smith, North, F1), (Smith, North, F2) and (Smith, South, F3) give
                // one Client, two Farms and three Fields, six operations in all, with each client
                // queued before its farms and each farm before its fields.
                if (_addedClientDictionary.ContainsKey(selectedField.Farm.Client.Name) == false)
                {
                    var client = new Client
                    {
                        Id = Guid.NewGuid(),
                        Name = selectedField.Farm.Client.Name
                    };

                    _farmOperations.Add(new FarmOperation(FarmOperationType.AddNewObjectToFarm, client));
                    _addedClientDictionary.Add(selectedField.Farm.Client.Name, client);
                }

                if (_addedFarmDictionary.ContainsKey(new(selectedField.Farm.Client.Name, selectedField.Farm.Name)) == false)
                {
                    var farm = new Farm
                    {
                        Id = Guid.NewGuid(),
                        Name = selectedField.Farm.Name,
                    };

                    // This lookup cannot miss, because the block above adds the client name
                    // whenever it is absent.
                    farm.SetParentClient(_addedClientDictionary[selectedField.Farm.Client.Name]);
                    _farmOperations.Add(new FarmOperation(FarmOperationType.AddNewObjectToFarm, farm));
                    _addedFarmDictionary.Add(new(selectedField.Farm.Client.Name, selectedField.Farm.Name), farm);
                }

                var f = new FarmField
                {
                    Id = Guid.NewGuid(),
                    Name = selectedField.Name,
                    Area = new AreaData { Acres = (double)selectedField.Acres },
                };

                // This lookup cannot miss either, because the farm block above adds this exact key
                // when it is absent.
                f.SetParentFarm(_addedFarmDictionary[new(selectedField.Farm.Client.Name, selectedField.Farm.Name)]);
                _farmOperations.Add(new FarmOperation(FarmOperationType.AddNewObjectToFarm, f));
            }

            // The empty branch is reached only when no rows produced operations. Once anything has
            // been added, the list empties again only on reset.
            if (_farmOperations.Any())
            {
                // The whole accumulated list is queued, including operations already queued by an
                // earlier save from this instance.
                await _pendingOperationManager.QueueOperations(_farmOperations.Cast<IPendingOperation>().ToList());
                await _userDialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.Success,
                    Message = ResourceStrings.PendingOperationsCreated
                });
            }
            else
            {
                await _userDialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.Cancelled,
                    Message = ResourceStrings.ThereIsNoFarmData
                });
            }

            // Both branches end by navigating back, after the success alert or the no-data alert.
            await NavigateBackAsync();
        }

        /// <summary>
        /// Raised for adds, removals and clears alike, so CanSave and the command's enabled state
        /// follow every selection change.
        /// </summary>
        private void SelectedFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(CanSave));
            SaveFarmDataCommand.NotifyCanExecuteChanged();
        }
    }
}
