/*
 * Drives a filter page for unload operations: it receives farm data and the current selections as
 * navigation attributes, then offers client, farm, field and crop pick lists, each headed by the
 * "All" entry. Picking a client narrows the farm and field lists, and picking a farm narrows the
 * field list. A selection that drops out of its narrowed list falls back to "All". Applying builds
 * a filter from the most specific selection and navigates back with it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class UnloadFilterPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Each list holds ResourceStrings.All first, followed by domain objects, so the lists and
    /// selections are typed as object to hold both.
    /// </summary>
    [ObservableProperty]
    IList<object> _clients;

    [ObservableProperty]
    IList<object> _farms;

    [ObservableProperty]
    IList<object> _fields;

    [ObservableProperty]
    IList<object> _crops;

    [ObservableProperty]
    object _selectedCrop;

    [ObservableProperty]
    object _selectedField;

    [ObservableProperty]
    object _selectedFarm;

    [ObservableProperty]
    object _selectedClient;

    /// <summary>
    /// Set when attributes arrive; the list-update methods read FarmInfo from it, so they rely on
    /// attributes having been received first.
    /// </summary>
    FilterUnloadsPageViewModelAttributes _attributes;
    public UnloadFilterPageViewModel(BasePageService basePageService)
        : base(basePageService)
    { }

    protected override Task OnAttributesReceived(object attributes)
    {
        // Attributes of any other type go straight to the base without touching this view model's
        // state.
        if (!(attributes is FilterUnloadsPageViewModelAttributes filterAttributes))
        {
            return base.OnAttributesReceived(attributes);
        }
        _attributes = filterAttributes;
        Clients = new List<object>() { ResourceStrings.All };
        Farms = new List<object>() { ResourceStrings.All };
        Fields = new List<object>() { ResourceStrings.All };
        Crops = new List<object>() { ResourceStrings.All };
        var clients = new List<object>() { ResourceStrings.All };
        clients.AddRange(filterAttributes.FarmInfo.Clients);
        Clients = clients;
        var farms = new List<object>() { ResourceStrings.All };
        farms.AddRange(filterAttributes.FarmInfo.Farms);
        Farms = farms;
        var fields = new List<object>() { ResourceStrings.All };
        fields.AddRange(filterAttributes.FarmInfo.Fields);
        Fields = fields;
        var crops = new List<object>() { ResourceStrings.All };
        crops.AddRange(filterAttributes.FarmInfo.Crops);
        Crops = crops;
        // The client is set before the farm and the farm before the field. Each change hook
        // narrows the lists below it and may reset their selections, and the later assignments
        // then restore them. For example, if only a field is given, the client becomes that
        // field's farm's client, the farm becomes its parent farm, and the field stays itself.
        SelectedCrop = (object)filterAttributes.SelectedCrop ?? ResourceStrings.All;
        SelectedClient = filterAttributes.SelectedField?.ParentFarm?.ParentClient ?? filterAttributes.SelectedFarm?.ParentClient ?? (object)filterAttributes.SelectedClient ?? ResourceStrings.All;
        SelectedFarm = filterAttributes.SelectedField?.ParentFarm ?? (object)filterAttributes.SelectedFarm ?? ResourceStrings.All;
        SelectedField = (object)filterAttributes.SelectedField ?? ResourceStrings.All;
        return base.OnAttributesReceived(attributes);
    }

    [RelayCommand]
    async Task ApplyFilter()
    {
        Field field = null;
        TormeVan.Farm.FarmObjects.Farm farm = null;
        Client client = null;
        Crop crop = null;
        // The "as string" check is true for a domain object. The most specific selection wins and
        // its parents are derived from it, so a chosen field fixes the farm and client too.
        if (SelectedField as string != ResourceStrings.All)
        {
            field = (Field)SelectedField;
            farm = field?.ParentFarm;
            client = farm?.ParentClient;
        }
        else if (SelectedFarm as string != ResourceStrings.All)
        {
            farm = (TormeVan.Farm.FarmObjects.Farm)SelectedFarm;
            client = farm?.ParentClient;
        }
        else if (SelectedClient as string != ResourceStrings.All)
        {
            client = (Client)SelectedClient;
        }

        if (SelectedCrop as string != ResourceStrings.All)
        {
            crop = (Crop)SelectedCrop;
        }
        await NavigateBackAsync(new FarmInfoFilter(client, farm, field, crop), false);
    }

    [RelayCommand]
    void ResetFilters()
    {
        SelectedClient = ResourceStrings.All;
        SelectedFarm = ResourceStrings.All;
        SelectedField = ResourceStrings.All;
        SelectedCrop = ResourceStrings.All;
    }

    void UpdateFieldListAndSelection()
    {
        IEnumerable<object> items = null;
        // With no farm chosen, fields are narrowed by client. For a client owning farms A and B,
        // only fields whose ParentFarm Id matches A or B remain; matching is by Id.
        if (SelectedFarm as string == ResourceStrings.All)
        {
            if (SelectedClient as string == ResourceStrings.All)
            {
                items = _attributes.FarmInfo.Fields;
            }
            else if (SelectedClient is Client client)
            {
                var farms = _attributes.FarmInfo.Farms.Where(x => x.ParentClient.Id == client.Id);
                items = _attributes.FarmInfo.Fields.Where(x => farms.ToList().Exists(farm => x.ParentFarm.Id == farm.Id));
            }
        }
        else
        {
            if (SelectedFarm is TormeVan.Farm.FarmObjects.Farm farm)
            {
                items = _attributes.FarmInfo.Fields.Where(x => x.ParentFarm.Id == farm.Id);
            }
        }
        // This stays null when a selection is neither "All" nor of the expected type, and the list
        // is then left as it was.
        if (items is null) 
            return;

        Fields.Clear();
        Fields.Add(ResourceStrings.All);
        foreach (var item in items)
        {
            Fields.Add(item);
        }

        // Reassigning the same instance would raise no change notification, so setting null first
        // forces the view to refresh the list that was refilled in place.
        var fields = Fields;
        Fields = null!;
        Fields = fields;

        if (!Fields.Contains(SelectedField))
        {
            SelectedField = ResourceStrings.All;
        }
    }

    void UpdateFarmListAndSelection()
    {
        IEnumerable<object> items = null;
        if (SelectedClient as string == ResourceStrings.All)
        {
            items = _attributes.FarmInfo.Farms;
        }
        else if (SelectedClient is Client client)
        {
            items = _attributes.FarmInfo.Farms.Where(x => x.ParentClient.Id == client.Id);
        }

        if (items is null)
            return;

        Farms.Clear();
        Farms.Add(ResourceStrings.All);
        foreach (var item in items)
        {
            Farms.Add(item);
        }

        var farms = Farms;
        Farms = null!;
        Farms = farms;

        if (!Farms.Contains(SelectedFarm))
        {
            // This reset fires OnSelectedFarmChanged, which re-runs the field update.
            SelectedFarm = ResourceStrings.All;
        }
    }

    partial void OnSelectedFarmChanged(object value)
    {
        UpdateFieldListAndSelection();
    }

    partial void OnSelectedClientChanged(object value)
    {
        // The farm list is updated first because the field update reads SelectedFarm, which this
        // call may reset to "All".
        UpdateFarmListAndSelection();
        UpdateFieldListAndSelection();
    }
}
