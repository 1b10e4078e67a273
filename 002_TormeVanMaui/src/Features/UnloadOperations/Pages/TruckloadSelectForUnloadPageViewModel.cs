/*
 * Lists the selected truck's existing truckloads so the user can pick one or add a single new one.
 * Navigation attributes supply the truck, the load to add and a data type; the data type picks the
 * data manager whose viewable unloads become the list. Add relies on those attributes and that
 * list, so it works only after a matching attribute object has arrived. Tapping a row sends that
 * truckload's identity back two pages.
 */
using RenviRio.FileOperations;
using RenviRio.Parameters;
using RenviRio.Protocol.Messages;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core;
using TormeVan.Common;
using TormeVan.Core.DataModels;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using RenviRio.Communication.Connection.Implementations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Core.Master;
using RenviRio;
using System.Diagnostics.CodeAnalysis;
using TormeVan.Farm;
using System.Windows;
using TormeVan.Cloud.Models;
using TormeVan.Parameters;
using RenviRio.Communication;
using Velmezo.SyvofenApp.Maui.Features.UnloadOperations.Models;

namespace TormeVan.Maui.Features.UnloadOperations.Pages
{
    public partial class TruckloadSelectForUnloadPageViewModel : BasePageViewModel
    {
        [ObservableProperty]
        [NotNull]
        private IUnitSettings? _unitSettings;


        [ObservableProperty]
        [NotNull]
        private List<Truckload>? _truckloads;

        /// <summary>
        /// Turns true after the first Add and disables AddCommand, so one view model instance
        /// inserts at most one new truckload.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanAddExecute))]
        [NotifyCanExecuteChangedFor(nameof(AddCommand))]
        private bool _newTruckloadAdded;

        private bool CanAddExecute => !NewTruckloadAdded;

        private TruckloadSelectForUnloadPageViewModelAttributes? _attributes;
        /// <summary>
        /// Made once per view model, so the added load gets the same id each time this page
        /// instance is shown.
        /// </summary>
        private Guid _newTruckloadGuid = Guid.NewGuid();

        private ILog _logger;
        private IUserDialogs _dialogs;
        private readonly IServiceResolver _serviceResolver;
        private IDataManager _dataManager;

        public TruckloadSelectForUnloadPageViewModel(ILogProvider logProvider,
           BasePageService basePageService,
           IUserDialogs dialogs,
           IServiceResolver serviceResolver,
           IUnitSettings unitSettings) : base(basePageService)
        {
            _logger = logProvider.GetLogger<TruckloadSelectForUnloadPageViewModel>();
            _dialogs = dialogs;
            _serviceResolver = serviceResolver;
            UnitSettings = unitSettings;
            NewTruckloadAdded = false;
        }

        protected override Task OnAttributesReceived(object? attributes)
        {
            // Any other attribute type skips setup, leaving the data manager and the list unset.
            if (attributes is not TruckloadSelectForUnloadPageViewModelAttributes truckLoadSelectAttributes)
                return base.OnAttributesReceived(attributes);

            _attributes = truckLoadSelectAttributes;
            // Must come before GetTruckloadsForTruck, which reads _dataManager.
            _dataManager = _serviceResolver.GetDataManager(_attributes.PageDataType);
            Truckloads = GetTruckloadsForTruck(_attributes.SelectedTruck);
            return base.OnAttributesReceived(attributes);
        }


        [RelayCommand(CanExecute = nameof(CanAddExecute))]
        private void Add()
        {
            var load = _attributes!.LoadToAdd;
            // The new truckload's id, one per visit.
            load.TruckloadId = _newTruckloadGuid;
            var truckloadToAdd = new Truckload(new List<ILoad>() { load }, UnitSettings.WeightConverter);

            // This is the same list object as Truckloads, so the insert below changes the bound
            // list in place.
            var updatedTruckloads = Truckloads;
            // Index 0 puts the new truckload above the existing ones, which are ordered newest
            // first.
            updatedTruckloads.Insert(0, truckloadToAdd);

            // The setter sends a change notice only when the value differs. Assigning an empty
            // list first makes re-assigning the same mutated list count as a change, so the view
            // refreshes.
            Truckloads = new();
            Truckloads = updatedTruckloads;
            NewTruckloadAdded = true;

        }

        [RelayCommand]
        private async Task RowTapped(Truckload truckload)
        {
            // The last element tells the unload form whether the chosen truckload has a
            // compartment name; the form is two pages back, behind the truck selection.
            var pageAttribues = (truckload.TruckId, truckload.TruckloadId,
                truckload.TruckName, truckload.CompartmentName is not null);
            await base.NavigateBackAsync(pageAttribues, navigateBackTwice: true);
        }


        private List<Truckload> GetTruckloadsForTruck(TormeVan.Farm.FarmObjects.Truck truck)
        {
            // Keeps only this truck's unloads and groups them by TruckloadId, one Truckload per
            // group, newest first. For example, unloads A and B with id X and C with id Y give two
            // rows: one holding A and B, and one holding C.
            return _dataManager.ViewableUnloads
                .Where(u => u.TruckId == truck.Id)
                .ToList()
               .GroupBy(unload => unload.TruckloadId)
              .Select(unloadGroup => new Truckload(unloadGroup.ToList(), UnitSettings.WeightConverter))
               .ToList()
             .OrderByDescending(truckload => truckload.DateTimeForOrdering)
               .ToList();
        }
    }
}
