using System.Text.RegularExpressions;
using ControllerStandIn;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Maui.Features.CropOperations.Pages;
using TormeVan.Maui.Features.FieldOperations.Pages;
using TormeVan.Maui.Features.TruckOperations.Pages;
using Velmezo.SyvofenApp.Maui.Features.CropOperations.Models;
using TormeVan.Maui.Features.TruckOperations.Enums;
using TormeVan.Maui.Features.TruckOperations.Models;

namespace TormeVan.App.Tests;

/// <summary>Fields, farms and clients; crops; trucks and compartments; the offline cart.</summary>
[Collection("phone")]
public sealed class FieldCropTruckTests : AppTestBase
{
    /// <summary>Types a name into the prompt that a form's property button opens.</summary>
    private void Enter(string property, string text)
    {
        Tap("Button: " + property);
        // The property button opens a text prompt, and this answer fills it with the given text.
        _phone.Run("answer " + text);
    }

    /// <summary>Runs what is queued: the first time from the pending operations page, as the app's prompt after a
    /// save leads there; once permitted, the app runs the operations itself.</summary>
    private void Execute()
    {
        // The manager is read from the app's services, so the permission and queue state checked
        // here are the app's own.
        var pending = _phone.Services.GetRequiredService<TormeVan.Core.PendingOperationManagement.IPendingOperationManager>();
        // Until execute permission is granted, the app asks before running. The first call
        // therefore answers the "View Pending Operations" dialog and presses Execute on that page,
        // which grants the permission for later calls.
        if (!pending.HasExecutePermission)
        {
            WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("View Pending Operations")));
            _phone.Run("answer View Pending Operations");
            Tap("Button: Execute");
        }
        // Waits with the longer timeout of 30 until the queue has no unexecuted operations left,
        // so the controller files are only read after every queued change has run.
        WaitFor(() => !pending.HasUnexecutedOperations, 30);
    }

    /// <summary>Taps the list row shown as this text.</summary>
    private void TapRow(string text)
    {
        var screen = _phone.Show();
        // A row is a line with indentation, a dotted number and the text as a whole word, followed
        // by a line holding "[n] Tap area". The n is captured. For example, "  2.1 Folder Id:  9"
        // over "    [14] Tap area" taps 14. Because of \b, "Folder Id:  90" does not match "Folder
        // Id:  9".
        var row = Regex.Match(screen, $@"^\s+\d+\.\d+ {Regex.Escape(text)}\b.*\n\s+\[(\d+)\] Tap area", RegexOptions.Multiline);
        Assert.True(row.Success, $"no row {text}:\n{screen}");
        _phone.Run("tap " + row.Groups[1].Value);
    }

    /// <summary>
    /// Opens the field picker at its client level and returns the page's view model, which the
    /// tests use to start Add and Edit commands directly.
    /// </summary>
    private SelectFieldPageViewModel OpenFields()
    {
        Open("SelectFieldPage", new SelectFieldPageViewModelAttributes(PageDataType.Current, true));
        Tap("Button: Clients");
        // The binding context is read on the UI thread, because the current page belongs to the
        // shell.
        return _phone.OnUi(() => (SelectFieldPageViewModel)Shell.Current.CurrentPage.BindingContext);
    }

    [Fact]
    public void Field_AddClientFarmAndField_ReachTheControllerFiles()
    {
        StartAsMaster();
        var fields = OpenFields();
        _phone.OnUi(() => fields.AddCommand.ExecuteAsync(null));
        WaitForScreen("Add Client");
        // The prompt is left with Save and no name typed. The form answers with "Invalid client
        // name", and Save stays disabled until a name is entered.
        Tap("Button: Property name");
        _phone.Run("answer Save");
        Assert.Contains(_phone.Dialogs, d => d.Message == "Invalid client name");
        _phone.Run("answer Ok");
        Element("Button: Save (disabled)");
        Enter("Property name", "North Acres");
        Tap("Button: Save");
        Execute();
        // The client only counts as added once its name is in the controller's farm info file, not
        // merely in the app's list.
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("North Acres"));

        // Reopening gives a fresh view model at the client level, and the new client row can be
        // tapped from there.
        fields = OpenFields();
        // With a client row selected, Add creates a farm under it. After the farm row is tapped,
        // Add creates a field under that farm.
        TapRow("North Acres");
        _phone.OnUi(() => fields.AddCommand.ExecuteAsync(null));
        Enter("Property name", "Home Farm");
        Tap("Button: Save");
        Execute();
        TapRow("Home Farm");
        _phone.OnUi(() => fields.AddCommand.ExecuteAsync(null));
        Enter("Property name", "River Field");
        Enter("Property area", "120.5");
        Tap("Button: Save");
        Execute();
        // The new field's row shows its name with an unloaded weight of 0.000 kg.
        WaitForScreen("River Field | 0.000 kg");
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("Home Farm") && ControllerFile("farmInfo.bin").Contains("River Field"));

        // The farm holds exactly this one field, so Single picks the field to edit.
        _phone.OnUi(() => fields.EditFieldCommand.ExecuteAsync(fields.FieldsList.Single()));
        WaitForScreen("Edit Field");
        Enter("Property name", "River Field East");
        Tap("Button: Save");
        Execute();
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("River Field East"));
        WaitForScreen("River Field East | 0.000 kg");

        // Another client clears the farm: Save waits for one of its farms, and the field goes under that farm.
        _phone.OnUi(() => fields.EditFieldCommand.ExecuteAsync(fields.FieldsList.Single()));
        WaitForScreen("Edit Field");
        // Choosing another client clears the farm, so Save stays disabled until a farm of that
        // client is picked.
        Enter("Property client", "Default Client");
        Element("Button: Save (disabled)");
        Enter("Property farm", "Default Farm");
        Tap("Button: Save");
        Execute();
        // The controller file is deserialized through the app's CRC file service, so the check is
        // made on the parsed field and its ParentId, not on raw text. The test expects the field's
        // parent to be EConstants.DefaultGuid after picking "Default Farm".
        var crc = _phone.Services.GetRequiredService<TormeVan.Core.FileIO.ICrcFileService>();
        WaitFor(() => crc.ReadSerializedData<TormeVan.Farm.FarmObjects.FarmInfo>(new MemoryStream(File.ReadAllBytes(Path.Combine(ControllerFiles, "farmInfo.bin"))))
            .Fields.Any(f => f.Name == "River Field East" && f.ParentId == TormeVan.Common.EConstants.DefaultGuid), 30);
    }

    [Fact]
    public void Crop_AddWithMoistureSettings_ReachesTheControllerFiles()
    {
        StartAsMaster();
        Open("SelectCropPage", new SelectCropPageViewModelAttributes(PageDataType.Current, true));
        var crops = _phone.OnUi(() => (SelectCropPageViewModel)Shell.Current.CurrentPage.BindingContext);
        _phone.OnUi(() => crops.AddNewCommand.ExecuteAsync(null));
        WaitForScreen("Add Crop");
        // The crop form's prompts are keyed by lower-case property names.
        Enter("name", "Rye");
        Enter("density", "55");
        // A moisture that is not a number is refused with an alert. The check accepts the text as
        // either the dialog's message or its title.
        Enter("moisture", "abc");
        Assert.Contains(_phone.Dialogs, d => d.Message == "Invalid Crop Moisture" || d.Title == "Invalid Crop Moisture");
        _phone.Run("answer Ok");
        Enter("moisture", "14.5");
        Tap("Tap area (ContentView)");
        Enter("moisture offset", "0.3");
        // The moisture mapping picker is set by its element id and an index.
        _phone.Run($"pick {Element("Picker 'moisture mapping'")} 42");
        Tap("Button: Save");
        Execute();
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("Rye"));

        Open("SelectCropPage", new SelectCropPageViewModelAttributes(PageDataType.Current, true));
        crops = _phone.OnUi(() => (SelectCropPageViewModel)Shell.Current.CurrentPage.BindingContext);
        // The list row shows the crop's density and moisture in the units shown, 55.0 lb/bu and
        // 14.5 %.
        WaitForScreen("Rye | Density | Moisture | Temperature | 55.0 lb/bu | 14.5 %");
        _phone.OnUi(() => crops.AddNewCommand.ExecuteAsync(null));
        Enter("name", "Durum");
        Enter("moisture", "12");
        Tap("Button: Save");
        Execute();
        // Durum is saved with no density entered, and its row shows 60.0 lb/bu.
        WaitForScreen("Durum | Density | Moisture | Temperature | 60.0 lb/bu | 12.0 %");
        // Edit is started on the Durum crop found by name in the view model's list. The renamed
        // crop must then reach both the controller file and the list row.
        _phone.OnUi(() => crops.EditCommand.ExecuteAsync(crops.Crops.Single(c => c.Name == "Durum")));
        WaitForScreen("Edit Crop");
        Enter("name", "Durum Wheat");
        Enter("moisture", "13");
        Tap("Button: Save");
        Execute();
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("Durum Wheat"));
        WaitForScreen("Durum Wheat | Density | Moisture | Temperature | 60.0 lb/bu | 13.0 %");
    }

    [Fact]
    public void Truck_AddWithCompartments_ReachesTheControllerFiles()
    {
        StartAsMaster();
        Open("SelectTruckPage", new SelectTruckPageViewModelAttributes(SelectTruckPageViewModelAction.SelectTruck, PageDataType.Current, true));
        var trucks = _phone.OnUi(() => (SelectTruckPageViewModel)Shell.Current.CurrentPage.BindingContext);
        _phone.OnUi(() => trucks.AddNewCommand.ExecuteAsync(null));
        WaitForScreen("Add Truck");
        // Saving a truck with no name gives a "Warning" alert instead of queuing anything.
        Tap("Button: Save");
        Assert.Contains(_phone.Dialogs, d => d.Title == "Warning");
        _phone.Run("answer Ok");
        Enter("name", "Grain Hauler");
        // The compartments button opens an action sheet, and "Add Compartment" adds one, named
        // after the truck as "Grain Hauler(1)".
        Tap("Button: \n+ COMPARTMENTS");
        _phone.Run("answer Add Compartment");
        Tap("Button: Grain Hauler(1)");
        WaitForScreen("Edit Compartment");
        // A weight alarm is set on the compartment's own form, and Save returns to the truck form.
        Enter("Weight Alarm 1", "20000");
        Tap("Button: Save");
        WaitForScreen("Add Truck");
        Tap("Button: Save");
        Execute();
        // The controller file is expected to hold a compartment entry named "Grain Hauler (2)".
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("Grain Hauler (2)"));
        Open("SelectTruckPage", new SelectTruckPageViewModelAttributes(SelectTruckPageViewModelAction.SelectTruck, PageDataType.Current, true));
        // The truck row shows its loaded weight over its capacity, 0.000/50,000.000 kg.
        WaitForScreen("Grain Hauler | 0.000/50,000.000 kg");
    }

    [Fact]
    public void Truck_VolumeAlarmInCubicMetres_KeptAsItsWeightAtTheCropDensity()
    {
        // The saved volume unit is cubic metres, so the truck form reads volume alarms in m3.
        StartAsMaster(new() { ["VOLUME_UNIT_VALUE_KEY"] = ((int)VolumeUnit.m3).ToString() });
        Open("SelectTruckPage", new SelectTruckPageViewModelAttributes(SelectTruckPageViewModelAction.SelectTruck, PageDataType.Current, true));
        var trucks = _phone.OnUi(() => (SelectTruckPageViewModel)Shell.Current.CurrentPage.BindingContext);
        _phone.OnUi(() => trucks.AddNewCommand.ExecuteAsync(null));
        WaitForScreen("Add Truck");
        Enter("Volume Est. Alarm 1", "1");
        // Density of the active crop, used by the conversion that turns the alarm's volume into
        // weight.
        var density = _phone.Services.GetRequiredService<TormeVan.Farm.FarmObjects.IActiveFarmObjects>().ActiveCrop.Density;
        var form = _phone.OnUi(() => (TruckFormPageViewModel)Shell.Current.CurrentPage.BindingContext);
        // One m3 entered as the volume alarm is stored as a weight: converted to bushels, then to
        // kg at the crop density, then rounded. The form's WeightAlarm1Kg must equal that number.
        Assert.Equal(Math.Round(UnitSettings.Current.WeightConverter.ConvertBushelsToKg(UnitManager.ConvertM3ToBu(1), density)), form.TempTruck.WeightAlarm1Kg);
    }

    [Fact]
    public void OfflineCart_PickedOnlyWhileOffline()
    {
        // Two known carts, saved as JSON under CART_IDS. Cart 9 is the saved selection.
        var carts = new Dictionary<long, object>
        {
            [7] = new { CartGuid = 7, CartSerialNumber = "TV0007", SSID = "North cart" },
            [9] = new { CartGuid = 9, CartSerialNumber = "TV0009", SSID = "South cart" },
        };
        // The controller is cart 7's: a start connected to it selects cart 7 although 9 was saved.
        Controller.Execute("set ACTIVE_FARM@0 7");
        Start(more: new() { ["CART_IDS"] = System.Text.Json.JsonSerializer.Serialize(carts), ["SELECTED_CART_GUID_KEY"] = "9" });
        var saved = _phone.Services.GetRequiredService<TormeVan.Common.SavedProperties.IVelmezoSavedProperties>();
        WaitForMaster();
        // The connected controller's farm id wins over the saved selection.
        Assert.Equal(7, saved.SelectedCartGuid);
        // Cart 9's own master data: a bin cart 7 doesn't have.
        var cart9 = new TormeVan.Farm.FarmObjects.FarmInfo().WithDefaults().WithPredefinedCrops();
        cart9.Bins.Add(new TormeVan.Farm.FarmObjects.Bin { Id = Guid.NewGuid(), Name = "South Bin", VolumeCapacityBushels = 1000 });
        // Cart 9's farm info is written under Master_Data/9 in the app's folder, as the offline
        // picker's folder for that cart.
        using (var file = File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, "files", "Velmezo_SyvoFen", "Master_Data", "9")).FullName, "farmInfo.bin")))
            _phone.Services.GetRequiredService<TormeVan.Core.FileIO.ICrcFileService>().WriteSerializedData(cart9, file);
        _phone.Run("open //SelectOfflineCart");
        WaitForScreen("Folder Id:  9");
        var connection = _phone.Services.GetRequiredService<RenviRio.Communication.IDeviceConnection>();
        // Waits until the app is connected to the controller, so the first tap is made while
        // online.
        WaitFor(() => connection.ConnectionStatus, 30);
        TapRow("Folder Id:  9");
        // While connected, picking another cart only shows the "Offline feature" alert, and
        // nothing is switched.
        Assert.Contains(_phone.Dialogs, d => d.Title == "Offline feature");
        _phone.Run("answer Ok");

        // With the controller stopped and the connection down, the same tap switches to cart 9 and
        // goes to the dashboard.
        Controller.Stop();
        WaitFor(() => !connection.ConnectionStatus, 30);
        TapRow("Folder Id:  9");
        WaitFor(() => Location() == "//DashboardPage");
        var farmInfo = _phone.Services.GetRequiredService<TormeVan.Parameters.CurrentControllerFarmInfo.ICurrentControllerFarmInfoParameter>();
        // The current farm info parameter now carries cart 9's id.
        Assert.Equal(9u, farmInfo.CartGuid);
        // The dashboard's bin list is cart 9's.
        WaitFor(() => saved.SelectedCartGuid == 9);
        Tap("Button: Select bin");
        WaitForScreen("South Bin |");
    }
}
