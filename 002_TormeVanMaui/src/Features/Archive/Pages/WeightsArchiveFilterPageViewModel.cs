/*
 * Backs a cascading client, farm and field filter page, where each picker list starts with the
 * ResourceStrings.All string followed by the matching farm objects. When navigation attributes
 * arrive, the lists are filled and the incoming selection is restored, with a field's farm and
 * client taking precedence. Changing the client narrows the farm list and then the field list, and
 * changing the farm narrows the field list. ApplyFilter turns the most specific selection into a
 * FarmInfoFilter and passes it back when navigating back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.Archive.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchiveFilterPageViewModel : BasePageViewModel
{
    /// <summary>
    /// The list is typed as object so it can hold both the ResourceStrings.All sentinel string and
    /// Client instances.
    /// </summary>
    [ObservableProperty]
    private IList<object> _clients;

    [ObservableProperty]
    private IList<object> _farms;

    [ObservableProperty]
    private IList<object> _fields;

    /// <summary>
    /// The field holds either ResourceStrings.All or a Field, so code tests it with "as string"
    /// before casting.
    /// </summary>
    [ObservableProperty]
    private object _selectedField;

    [ObservableProperty]
    private object _selectedFarm;

    [ObservableProperty]
    private object _selectedClient;

    /// <summary>
    /// This field is read by the Update methods, which dereference it without a null check, so it
    /// must be set before any selection changes.
    /// </summary>
    private WeightsArchiveFilterPageViewModelAttributes? _attributes = null;

    public WeightsArchiveFilterPageViewModel(BasePageService basePageService) : base(basePageService)
    {
    }

    protected override Task OnAttributesReceived(object? attributes)
    {
        if (attributes is not WeightsArchiveFilterPageViewModelAttributes weightsArchiveFilterPageViewModelAttributes)
        {
            return Task.CompletedTask;
        }

        // This is stored before any Selected property is set, because those setters run the change
        // handlers, and the handlers read _attributes.
        _attributes = weightsArchiveFilterPageViewModelAttributes;

        Clients = new List<object> { ResourceStrings.All };
        Farms = new List<object> { ResourceStrings.All };
        Fields = new List<object> { ResourceStrings.All };

        var crops = new List<object> { ResourceStrings.All };

        foreach (var crop in weightsArchiveFilterPageViewModelAttributes.FarmInfo.Crops)
        {
            crops.Add(crop);
        }

        var newFarms = new List<object> { ResourceStrings.All };

        foreach (var farm in weightsArchiveFilterPageViewModelAttributes.FarmInfo.Farms)
        {
            newFarms.Add(farm);
        }
        Farms = newFarms;

        var newFields = new List<object>{ ResourceStrings.All };

        foreach (var field in weightsArchiveFilterPageViewModelAttributes.FarmInfo.Fields)
        {
            newFields.Add(field);
        }
        Fields = newFields;

        var newClients = new List<object> { ResourceStrings.All };

        foreach (var client in weightsArchiveFilterPageViewModelAttributes.FarmInfo.Clients)
        {
            newClients.Add(client);
        }
        Clients = newClients;

        // The selections are set from field to client. Each later assignment triggers handlers
        // that filter the lists and keep the earlier choice only if the filtered list still
        // contains it.
        SelectedField = (object)weightsArchiveFilterPageViewModelAttributes.SelectedField ?? ResourceStrings.All;
        // The farm is taken from the selected field's ParentFarm when a field is given, so the
        // farm shown always matches the field. Otherwise it falls back to SelectedFarm, then to
        // All.
        SelectedFarm = weightsArchiveFilterPageViewModelAttributes.SelectedField?.ParentFarm ?? (object)weightsArchiveFilterPageViewModelAttributes.SelectedFarm ?? ResourceStrings.All;
        SelectedClient = weightsArchiveFilterPageViewModelAttributes.SelectedField?.ParentFarm?.ParentClient ?? weightsArchiveFilterPageViewModelAttributes.SelectedFarm?.ParentClient ?? (object)weightsArchiveFilterPageViewModelAttributes.SelectedClient ?? ResourceStrings.All;

        return base.OnAttributesReceived(attributes);
    }

    [RelayCommand]
    private async Task ApplyFilter()
    {
        Client? selectedClient = null;
        TormeVan.Farm.FarmObjects.Farm? selectedFarm = null;
        Field? selectedField = null;

        // A Field cast "as string" gives null, which is not equal to All, so this branch runs for
        // any non-sentinel value. The most specific choice wins, and its parents replace whatever
        // the farm and client pickers show.
        if (SelectedField as string != ResourceStrings.All)
        {
            selectedField = (Field)SelectedField;
            selectedFarm = selectedField?.ParentFarm;
            selectedClient = selectedFarm?.ParentClient;
        }
        else if (SelectedFarm as string != ResourceStrings.All)
        {
            selectedFarm = (TormeVan.Farm.FarmObjects.Farm)SelectedFarm;
            selectedClient = selectedFarm?.ParentClient;
        }
        else if (SelectedClient as string != ResourceStrings.All)
        {
            selectedClient = (Client)SelectedClient;
        }

        // For example, if a field is selected, the filter carries that field plus its ParentFarm
        // and that farm's ParentClient. If everything is All, all three are null.
        var farmInfoFilter = new FarmInfoFilter(selectedClient, selectedFarm, selectedField, null);

        await NavigateBackAsync(farmInfoFilter, false);
    }

    [RelayCommand]
    private void ResetFilters()
    {
        // Setting the client first refilters farms and fields to their full lists. The later
        // assignments then set the sentinel on those lists.
        SelectedClient = ResourceStrings.All;
        SelectedFarm = ResourceStrings.All;
        SelectedField = ResourceStrings.All;
    }

    private void UpdateFieldListAndSelection()
    {
        IEnumerable<object>? filteredFields = null;

        // If the selection is neither All nor an object of the expected type, filteredFields stays
        // null and the field list is left as it is.
        if (SelectedFarm as string == ResourceStrings.All)
        {
            if (SelectedClient as string == ResourceStrings.All)
            {
                filteredFields = _attributes.FarmInfo.Fields;
            }
            else
            {
                var selectedClient = SelectedClient as Client;
                if (selectedClient != null)
                {
                    var farmsForClient = _attributes.FarmInfo.Farms.Where(x => x.ParentClient.Id == selectedClient.Id);
                    // A field is kept when its ParentFarm's Id matches a farm whose ParentClient
                    // Id equals the selected client's Id.
                    filteredFields = _attributes.FarmInfo.Fields.Where(x => farmsForClient.ToList().Exists(farm => x.ParentFarm.Id == farm.Id));
                }
            }
        }
        else
        {
            var selectedFarm = SelectedFarm as TormeVan.Farm.FarmObjects.Farm;
            if (selectedFarm != null)
            {
                filteredFields = _attributes.FarmInfo.Fields.Where(x => x.ParentFarm.Id == selectedFarm.Id);
            }
        }

        if (filteredFields != null)
        {
            // Builds a new list and assigns it, so the picker is notified of the change.
            var newFields = new List<object> { ResourceStrings.All };
            foreach (var field in filteredFields)
            {
                newFields.Add(field);
            }
            // The picker picks again by index when its list is replaced, so the choice is put back.
            var selectedField = SelectedField;
            Fields = newFields;
            SelectedField = selectedField;

            // If the previous field is not under the new farm or client, the selection falls back
            // to All.
            if (!Fields.Contains(SelectedField))
            {
                SelectedField = ResourceStrings.All;
            }
        }
    }

    private void UpdateFarmListAndSelection()
    {
        IEnumerable<object>? filteredFarms = null;

        if (SelectedClient as string == ResourceStrings.All)
        {
            filteredFarms = _attributes.FarmInfo.Farms;
        }
        else
        {
            var selectedClient = SelectedClient as Client;
            if (selectedClient != null)
            {
                filteredFarms = _attributes.FarmInfo.Farms.Where(x => x.ParentClient.Id == selectedClient.Id);
            }
        }

        if (filteredFarms != null)
        {
            var newFarms = new List<object> { ResourceStrings.All };
            foreach (var farm in filteredFarms)
            {
                newFarms.Add(farm);
            }
            var selectedFarm = SelectedFarm;
            Farms = newFarms;
            SelectedFarm = selectedFarm;

            // Resetting SelectedFarm here also fires OnSelectedFarmChanged, which refilters the
            // fields for the full farm scope.
            if (!Farms.Contains(SelectedFarm))
            {
                SelectedFarm = ResourceStrings.All;
            }
        }
    }

    // Triggered when SelectedFarm changed
    partial void OnSelectedFarmChanged(object value)
    {
        UpdateFieldListAndSelection();
    }

    // Triggered when SelectedClient changed
    partial void OnSelectedClientChanged(object value)
    {
        // Farms are refiltered before fields, so the field filter reads a farm selection that is
        // already valid for the new client.
        UpdateFarmListAndSelection();
        UpdateFieldListAndSelection();
    }
}
