/*
 * Drives the TormeVan app on the host phone through its bin, transfer, unload, truckload and
 * pending-operation screens, and checks the results in the controller's files. Tests find elements
 * by the text of the host's screen dump, tap them or answer dialogs with text commands, and wait
 * on the screen, on the app's services or on the controller files. Changes recorded in the app
 * become pending operations. They reach farmInfo.bin, transfers.bin or unloads001.bin only after
 * Execute on the pending list; Cancel there leaves them unsent. The unload tests first write
 * unloads001.bin into the controller's folder with the same CrcFileService and serializer the app
 * reads.
 */
using System.Text.RegularExpressions;
using Common.Logging;
using ControllerStandIn;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.Services;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Features.UnloadOperations.Models;

namespace TormeVan.App.Tests;

/// <summary>Bins and transfers, unloads and truckloads, pending operations.</summary>
[Collection("phone")]
public sealed class BinUnloadPendingTests : AppTestBase
{
    /// <summary>
    /// Resolved from the running phone on each access, so it works only after Start has created
    /// _phone.
    /// </summary>
    private IPendingOperationManager Pending => _phone.Services.GetRequiredService<IPendingOperationManager>();

    /// <summary>Taps the n-th button (or other element) shown after this text (a page's title or a list row).</summary>
    private void TapButtonAfter(string text, int n = 0, string element = "Button:")
    {
        var screen = _phone.Show();
        // Ordinal comparison matches the marker exactly as the dump prints it.
        var at = screen.IndexOf(text, StringComparison.Ordinal);
        Assert.True(at >= 0, $"no {text}:\n{screen}");
        // Slicing the screen at the marker keeps elements listed before it on the page from being
        // counted.
        _phone.Run($"tap {Regex.Matches(screen[at..], $@"\[(\d+)\] {Regex.Escape(element)}")[n].Groups[1].Value}");
    }

    /// <summary>
    /// Expects the bin list to be on screen. It leaves the dialog that appears after Save for the
    /// caller to answer.
    /// </summary>
    private void AddBin(string name)
    {
        TapButtonAfter("Select bin title");
        WaitForScreen("Add Bin");
        Tap("Button: name");
        _phone.Run("answer " + name);
        Tap("Button: Save");
    }

    [Fact]
    public void Bins_AddedThroughForm_ExecutedToControllerFarmInfo()
    {
        StartAsMaster();
        Tap("Button: Select bin");
        WaitForScreen("Default Bin");
        TapButtonAfter("Select bin title");
        WaitForScreen("Add Bin");
        // An empty name is refused and Save stays disabled.
        Tap("Button: name");
        // The answer after the command's own space is a single space, which the form refuses as an
        // empty name.
        _phone.Run("answer  ");
        WaitForScreen("Alert: Bin name cannot be empty");
        _phone.Run("answer Ok");
        Assert.Contains("Button: Save (disabled)", _phone.Show());
        Tap("Button: name");
        _phone.Run("answer North Bin");
        Tap("Button: Save");
        // Waiting on the dialog's buttons, not the screen, avoids acting before the post-save
        // dialog exists.
        WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("View Pending Operations")));
        _phone.Run("answer View Pending Operations");
        WaitForScreen("Add | Bin | North Bin");
        Tap("Button: Execute");
        // Execute completes asynchronously, so the test waits for the manager to have nothing
        // unexecuted, then for the bin to appear in the controller's file.
        WaitFor(() => !Pending.HasUnexecutedOperations, 30);
        WaitFor(() => ControllerFile("farmInfo.bin").Contains("North Bin"), 30);
        _phone.Run("open //DashboardPage");
        Tap("Button: Select bin");
        // The dashboard's bin list must now show the executed bin.
        WaitForScreen("North Bin |");
    }

    [Fact]
    public void PendingOperations_FlaggedOperationCleared_CancelDeniesExecution()
    {
        StartAsMaster();
        Tap("Button: Select bin");
        WaitForScreen("Default Bin");
        AddBin("East Bin");
        WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("Cancel")));
        // Cancel only closes the dialog; East Bin stays pending, as the two-row list below shows.
        _phone.Run("answer Cancel");
        AddBin("West Bin");
        WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("View Pending Operations")));
        _phone.Run("answer View Pending Operations");
        WaitForScreen("Add | Bin | West Bin");
        // The pattern requires exactly two rows, East Bin before West Bin, and captures the list's
        // element number.
        var list = Regex.Match(_phone.Show(), @"\[(\d+)\] List: 2 rows\n.*East Bin.*\n.*West Bin").Groups[1].Value;
        // Row 1 is the first row, East Bin, which is PendingList[0] in the assert.
        _phone.Run($"pick {list} 1");
        Assert.True(Pending.Pending.PendingList[0].FlagForRemoval);
        // The second button after the title clears flagged operations, leaving only West Bin.
        TapButtonAfter("Label: Pending Operations", 1);
        WaitFor(() => Pending.Pending.PendingList.Count == 1);
        Assert.DoesNotContain("East Bin", _phone.Show());
        Tap("Button: Cancel");
        WaitFor(() => Location() == "//DashboardPage");
        // Leaving through Cancel withholds execute permission, so West Bin never reaches
        // farmInfo.bin.
        Assert.False(Pending.HasExecutePermission);
        Assert.DoesNotContain("West Bin", ControllerFile("farmInfo.bin"));
    }

    [Fact]
    public void BinTransfer_RecordedWithSummary_ReachesControllerTransfers()
    {
        StartAsMaster();
        Tap("Button: Select bin");
        WaitForScreen("Default Bin");
        // The first button after the Default Bin row opens that bin.
        TapButtonAfter("Default Bin |");
        WaitForScreen("Bin Transfers");
        TapButtonAfter("Label: Bin Transfers");
        WaitForScreen("Transfer Amount");
        Tap("Button: Transfer Amount");
        _phone.Run("answer 5000");
        WaitForScreen("5,000 kg");
        Tap("Button: Save");
        WaitForScreen("Transfer Summary");
        Assert.Contains("Label: Source: Default Bin", _phone.Show());
        // Weight after is 0 − 5000 = −5000.0 kg for a bin holding nothing before the transfer.
        Assert.Contains("Label: Weight after: -5000.0 kg", _phone.Show());
        Tap("Button: Confirm");
        WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("View Pending Operations")));
        _phone.Run("answer View Pending Operations");
        // A transfer out of the farm is listed with OUT as its destination.
        WaitForScreen("Transfer | Amount: 5000 | Source: Default Bin | Destination: OUT");
        Tap("Button: Execute");
        WaitFor(() => !Pending.HasUnexecutedOperations, 30);
        WaitFor(() => ControllerFile("transfers.bin").Contains("Default Bin"), 30);
        // A long press on the dashboard's bin button lists all transfers.
        _phone.Run("open //DashboardPage");
        var select = Element("Button: Select bin");
        _phone.Run($"press {select}");
        // The 600 ms hold between press and release makes the host see a long press rather than a
        // tap.
        Thread.Sleep(600);
        _phone.Run($"release {select}");
        WaitForScreen("Default Bin | OUT |");
    }

    /// <summary>
    /// Supplies Common.Logging loggers to the CrcFileService and VelmezoSerializer built in this
    /// class.
    /// </summary>
    private sealed class Logs : global::Common.Tools.ILogProvider
    {
        public ILog GetLogger<T>() => LogManager.GetLogger<T>();
    }

    /// <summary>Two unloads in the controller's unloads001.bin (and more older corn ones, each its own truckload), written as the app writes its unload files.</summary>
    private void ControllerUnloads(int more = 0)
    {
        // Every crop, field, truck and bin id is the default except for the corn loads; each load
        // gets its own Id and TruckloadId.
        var d = EConstants.DefaultGuid;
        var now = DateTime.UtcNow;
        var unloads = new List<Load>
        {
            new() { Id = Guid.NewGuid(), Weight = 12000, TruckloadId = Guid.NewGuid(), CropId = d, FieldId = d, TruckId = d, BinId = d, CropDensity = 60, StartDateTime = now.AddHours(-2), EndDateTime = now.AddHours(-2).AddMinutes(4), LastModifiedDate = now },
            new() { Id = Guid.NewGuid(), Weight = 8500, TruckloadId = Guid.NewGuid(), CropId = d, FieldId = d, TruckId = d, BinId = d, CropDensity = 60, StartDateTime = now.AddHours(-1), EndDateTime = now.AddHours(-1).AddMinutes(3), LastModifiedDate = now },
        };
        // Range(3, more) yields 3..more+2, and load i starts i hours ago, so these are older than
        // the two default loads. With more = 19 there are 21 loads in all.
        unloads.AddRange(Enumerable.Range(3, more).Select(i => new Load { Id = Guid.NewGuid(), Weight = 1000, TruckloadId = Guid.NewGuid(), CropId = PredefinedFarmObjects.PredefinedCropList.First(c => c.Name == "Corn").Id, FieldId = d, TruckId = d, BinId = d, CropDensity = 60, StartDateTime = now.AddHours(-i), EndDateTime = now.AddHours(-i).AddMinutes(3), LastModifiedDate = now }));
        // File.Create replaces any earlier file. It must be written before StartAsMaster so the
        // app's file sync pulls these loads.
        using var file = File.Create(Path.Combine(ControllerFiles, "unloads001.bin"));
        new CrcFileService(new Logs(), new VelmezoSerializer(new Logs())).WriteSerializedData(unloads, file);
    }

    /// <summary>Starts with the controller's two unloads pulled and opens their list as the field page's view unloads does.</summary>
    private void OpenUnloads(Dictionary<string, string> preferences = null)
    {
        ControllerUnloads();
        StartAsMaster(preferences);
        var data = _phone.Services.GetRequiredService<IMasterDataManager>();
        // Two loads were written, so a count of 2 shows the pull reached the master data.
        WaitFor(() => data.ViewableUnloads.Count() == 2, 30);
        // These are the attributes the field page passes when it opens its unloads.
        Open("UnloadSelectPage", new UnloadSelectPageViewModelAttributes(PageDataType.Current, true, true, new FarmInfoFilter()));
        WaitForScreen("12,000 kg");
    }

    [Fact]
    public void Unloads_EditedAndMovedToTruckload_ExecutedToControllerUnloadFile()
    {
        // The Fahrenheit preference makes the form take temperatures in °F.
        OpenUnloads(new() { ["TEMPERATURE_UNIT_KEY"] = ((int)TemperatureUnit.F).ToString() });
        // The row's tap area, not a button, opens the edit form.
        TapButtonAfter("8,500 kg |", 0, "Tap area");
        WaitForScreen("Edit Unload");
        // A zero weight is refused and the unload keeps its weight.
        Tap("Button: unload amount");
        _phone.Run("answer 0");
        WaitForScreen("Alert: Invalid unload weight");
        _phone.Run("answer Ok");
        Tap("Button: unload amount");
        _phone.Run("answer 9000");
        Tap("Button: temperature");
        // 68 °F is stored as (68 − 32) × 5 / 9 = 20 °C, as asserted below.
        _phone.Run("answer 68");
        Tap("Button: truck");
        WaitForScreen("Default Truck |");
        TapButtonAfter("Default Truck |", 0, "Tap area");
        WaitForScreen("12,000 kg |");
        // Choosing the 12,000 kg unload's row puts the edited unload into that unload's truckload.
        TapButtonAfter("12,000 kg |", 0, "Tap area");
        WaitFor(() => Location().EndsWith("UnloadFormPage"));
        Tap("Button: Save");
        WaitFor(() => _phone.Dialogs.Any(d => d.Buttons.Contains("View Pending Operations")));
        _phone.Run("answer View Pending Operations");
        WaitForScreen("EDIT | Unload");
        Tap("Button: Execute");
        WaitFor(() => !Pending.HasUnexecutedOperations, 30);
        List<Load> Sent()
        {
            // Reopened on each call so every wait sees the file as last pushed.
            using var file = File.OpenRead(Path.Combine(ControllerFiles, "unloads001.bin"));
            return new CrcFileService(new Logs(), new VelmezoSerializer(new Logs())).ReadSerializedData<List<Load>>(file);
        }
        // A weight of 9000 is found only once the edit has been written to the controller.
        WaitFor(() => Sent().Any(u => u.Weight == 9000), 30);
        // 68 °F entered is kept in Celsius.
        Assert.Equal(20, Sent().Single(u => u.Weight == 9000).CropTemperature);
        // The field's total follows the edit (12,000 + 9,000 kg).
        var field = _phone.Services.GetRequiredService<IMasterDataManager>().FarmInfo.Fields.Single(f => f.Id == EConstants.DefaultGuid);
        Assert.Equal(21000, field.AccumulatedWeightKg);
        // Both loads now share one TruckloadId.
        Assert.Single(Sent().Select(u => u.TruckloadId).Distinct());
        Open("TruckloadSelectPage", new UnloadSelectPageViewModelAttributes(PageDataType.Current, true, true, new FarmInfoFilter()));
        // The single truckload now shows 12,000 + 9,000 = 21,000 kg.
        WaitForScreen("Label: 21,000 kg");
    }

    [Fact]
    public void SelectBin_OpenedWithoutAttributes_ListsTheCurrentBins()
    {
        StartAsMaster();
        // Opened as a bare route, with no attributes passed.
        _phone.Run("open SelectBinPage");
        WaitForScreen("Default Bin |");
    }

    [Fact]
    public void Truckloads_PagerFollowsTheFilteredList()
    {
        // Each of the 21 loads has its own TruckloadId, so the list has 21 truckloads across three
        // pages.
        ControllerUnloads(more: 19);
        StartAsMaster();
        WaitFor(() => _phone.Services.GetRequiredService<IMasterDataManager>().ViewableUnloads.Count() == 21, 30);
        Open("TruckloadSelectPage", new UnloadSelectPageViewModelAttributes(PageDataType.Current, true, true, new FarmInfoFilter()));
        WaitForScreen("Page 1 of 3");
        // The first button after the page label moves to the next page.
        TapButtonAfter("Page 1 of 3");
        WaitForScreen("Page 2 of 3");
        // The 19 corn truckloads alone: page 2 is now the last, so Next is disabled.
        TapButtonAfter("Label: Current", 1);
        WaitForScreen("Select Filter");
        // Option 3 of the crop picker is Corn.
        _phone.Run($"pick {Element("Picker '': All [1 All | 2 Default Crop | 3 Corn")} 3");
        Tap("Button: Confirm");
        WaitForScreen("Page 2 of 2");
        // The button right after the page label is Next, rendered disabled.
        Assert.Matches(@"Page 2 of 2\n\[\d+\] Button: \uF0DA \(disabled\)", _phone.Show());
    }

    [Fact]
    public void Unloads_FilteredByCrop_ListShowsOnlyThatCrop()
    {
        OpenUnloads();
        TapButtonAfter("Label: Current", 1);
        WaitForScreen("Select Filter");
        _phone.Run($"pick {Element("Picker '': All [1 All | 2 Default Crop | 3 Corn")} 3");
        WaitForScreen("Picker '': Corn");
        Tap("Button: Confirm");
        WaitFor(() => Location().EndsWith("UnloadSelectPage"));
        // Both loads written by OpenUnloads use the default crop, so the Corn filter leaves no
        // rows.
        WaitForScreen("List: 0 rows");
        TapButtonAfter("Label: Current", 1);
        WaitForScreen("Select Filter");
        // Option 2 is Default Crop, which brings both rows back.
        _phone.Run($"pick {Element("Picker '': Corn")} 2");
        Tap("Button: Confirm");
        WaitForScreen("List: 2 rows\n  23.1");
    }
}
