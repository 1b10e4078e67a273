/*
 * Observable selection model for a tabbed client, farm and field picker. Init takes the farm data
 * and the tab configurations, and the selected tab index, tab count and current tab config
 * describe those tabs. A selection can be set, read and cleared at each of the three levels, or
 * set at once from three GUIDs. The list is refreshed from an executed pending operation, and the
 * current tab can be sorted by a sort method and a direction.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TormeVan.Core.DataModels
{
    using Client = TormeVan.Farm.FarmObjects.Client;
    using Farm = TormeVan.Farm.FarmObjects.Farm;

    public interface IFieldSelectDataModel : INotifyPropertyChanged
    {
        void Init(FarmInfo farmInfo, IList<FieldSelectTabContentConfig> tabs);

        int SelectedTabIndex { get; set; }
        int TabCount { get; }
        FieldSelectTabContentConfig CurrentTabConfig { get; }
        void UpdateListFromExecutedOperation(OperationExecutedEventArgs operationArgs);
        void SetSelectedTab(FieldsTabSelection tabToSelect);
        void SetTabSelection(Guid selectClientId, Guid selectFarmId, Guid selectFieldId);
        void SelectClient(Client clientToSet);
        void SelectFarm(Farm farmToSet);
        void SelectField(Field fieldToSet);
        Client GetSelectedClient();
        Farm GetSelectedFarm();
        Field GetSelectedField();
        void ClearClientSelection();
        void ClearFarmSelection();
        void ClearFieldSelection();
        /// <summary>
        /// Deselects all.
        /// </summary>
        void DeselectAll();
        void SortCurrentTab(SortMethod sortMethod, ListSortDirection listSortDirection);
    }
}
