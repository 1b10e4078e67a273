using System.Text.RegularExpressions;
using Acr.UserDialogs.Infrastructure;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Maui.Features.Archive.Pages;

namespace TormeVan.App.Tests;

/// <summary>The Archive, General and Imports flyout items: archives and the weights archive, unit and display settings, the CSV import.</summary>
[Collection("phone")]
public sealed class ArchiveSettingsImportTests : AppTestBase
{
    /// <summary>
    /// Three rows for two clients: Smith has Creek and Hill on farm North, and Jones has Flat on
    /// South. The client filter test relies on this split.
    /// </summary>
    private const string Csv = "Client,Farm,Field,Area\nSmith,North,Creek,40\nSmith,North,Hill,12\nJones,South,Flat,80\n";

    /// <summary>Both load cell boxes online, which archiving asks for.</summary>
    private void LoadCellsOnline()
    {
        Controller.Execute("set MERLIN_WEIGHT@32 0x0101");
        // The wait makes sure the app has read the new value before a test goes on to archive.
        WaitFor(() => _phone.Services.GetRequiredService<TormeVan.Parameters.Merlin.IMerlinWeightParameter>() is { Merlin1Online: true, Merlin2Online: true });
    }

    /// <summary>Answers the open dialog of this kind (the last one) with the button given, or with text.</summary>
    private OpenDialog Answer(string kind, string button, string text = null)
    {
        OpenDialog dialog = null;
        // The assignment inside the condition keeps the last matching dialog, so the newest dialog
        // of that kind is answered. The wait allows up to 30 seconds.
        WaitFor(() => (dialog = _phone.Dialogs.LastOrDefault(d => d.Kind == kind)) != null, 30);
        // A button name that is not among the dialog's buttons gives -1, which Math.Max turns into
        // the first button.
        _phone.OnUi(() => dialog.Answer(Math.Max(0, dialog.Buttons.ToList().IndexOf(button)), text));
        return dialog;
    }

    private int ListOf(string rows)
    {
        WaitForScreen($"List: {rows} rows");
        // The list is found again in fresh screen text to get its host number, which the pick
        // command needs.
        return int.Parse(Regex.Match(_phone.Show(), $@"\[(\d+)\] List: {rows} rows").Groups[1].Value);
    }

    /// <summary>Opens the CSV import page from the Imports flyout item and picks the file from the phone's Download folder.</summary>
    private OpenDialog PickCsv(string name, string content)
    {
        // The file goes into the Download folder under the phone's data folder, and the folder is
        // created if it is missing.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, "Download")).FullName, name), content);
        _phone.Run("open //Imports");
        Tap("Button: \uf019 Import Data From CSV File");
        WaitForScreen("Label: Import csv");
        Tap("Button: \uF093");
        // The file picker is answered with the file's name.
        return Answer("FilePicker", name);
    }

    private void Archive(string name)
    {
        _phone.Run("open //Archive");
        Tap("Button: \uF187");
        // Archiving asks for a confirm, then prompts for the name with Save, then shows an alert.
        Answer("Confirm", TormeVan.Common.ResourceStrings.ArchiveData);
        Answer("Prompt", "Save", name);
        var done = Answer("Alert", "Ok");
        // The alert's title must be the archived text; if it is not, its message is reported.
        Assert.True(TormeVan.Common.ResourceStrings.Archived == done.Title, done.Message);
    }

    [Fact]
    public void Archive_CreatedAndListed()
    {
        Start();
        WaitForMaster();
        LoadCellsOnline();
        Archive("Harvest 2026");
        WaitForScreen("Harvest 2026");
    }

    [Fact]
    public void Archive_RefusedWhileTheLoadCellsAreOffline()
    {
        Start();
        WaitForMaster();
        _phone.Run("open //Archive");
        Tap("Button: \uF187");
        var refused = Answer("Alert", "Ok");
        Assert.Equal(TormeVan.Common.ResourceStrings.MerlinDisconnectMessage, refused.Message);
        // With the load cells offline no archive is made, so the list stays empty.
        Assert.Contains("List: 0 rows", _phone.Show());
    }

    [Fact]
    public void WeightsArchive_ClientFilterNarrowsTheFields()
    {
        Start();
        WaitForMaster();
        LoadCellsOnline();
        PickCsv("fields.csv", Csv);
        WaitForScreen("Creek");
        Tap("Button: Save");
        Answer("Alert", "Ok");
        // After saving, the app offers to view the pending operations, which leads to the queue
        // page where Execute runs them.
        Answer("Confirm", "View Pending Operations");
        WaitForScreen("Add | Field | Flat");
        Tap("Button: Execute");
        // Waiting until the queue is empty makes sure the imported client, farms and fields exist
        // before they are archived.
        WaitFor(() => !_phone.Services.GetRequiredService<IPendingOperationManager>().PendingItemsExist, 30);
        Archive("Imported");
        WaitForScreen("Imported");
        Tap("Tap area (Grid)");
        Tap("Button: \uF5CD Weights");
        WaitForScreen("Hill | Smith | North");
        Tap("Button: \uF0B0");
        WaitForScreen("Button: Confirm");
        // The client's index is read from the filter page's view model, and the picker is then
        // given that index plus one.
        var smith = _phone.OnUi(() => ((WeightsArchiveFilterPageViewModel)Shell.Current.CurrentPage.BindingContext).Clients
            .ToList().FindIndex(c => c is TormeVan.Farm.FarmObjects.Client { Name: "Smith" }));
        _phone.Run($"pick {Element("Picker '': All")} {smith + 1}");
        Tap("Button: Confirm");
        // Only Smith's fields, Creek and Hill, may remain. The names are sorted so that list order
        // does not matter.
        WaitFor(() => Shell.Current.CurrentPage.BindingContext is WeightsArchivePageViewModel { FieldsList: var fields }
                      && fields.Select(f => f.Name).Order().SequenceEqual(["Creek", "Hill"]));
    }

    [Fact]
    public void GeneralSettings_WeightUnitChangesTheDashboardsUnitAndIsKept()
    {
        Start();
        _phone.Run("open //General");
        // The settings list has 20 rows, and row 4 opens the weight unit choice.
        _phone.Run($"pick {ListOf("20")} 4");
        Answer("ActionSheet", "lbs - Pounds");
        WaitForScreen("lbs - Pounds");
        // The choice is kept in the phone's preferences file, with pounds stored as 1.
        Assert.Contains("\"WEIGHT_UNIT_KEY\":\"1\"", File.ReadAllText(Path.Combine(Folder, "shared_prefs.json")));
        _phone.Run("open //DashboardPage");
        Controller.Execute("set MERLIN_WEIGHT@0 12345678");
        WaitForScreen("Label: 27,218 lbs");
    }

    [Fact]
    public void GeneralSettings_DisplayTypeReachesTheController()
    {
        Start();
        WaitForMaster();
        _phone.Run("open //General");
        // Row 12 opens the display type choice.
        _phone.Run($"pick {ListOf("20")} 12");
        Answer("ActionSheet", "CyteNia");
        WaitFor(() => Regex.IsMatch(Controller.Execute("show DISPLAY_TYPE"), " = 1( |$)"));
        WaitForScreen("CyteNia");
    }

    [Fact]
    public void CsvImport_TwoFieldsAreQueuedWithTheirFarmAndClient()
    {
        Start();
        WaitForMaster();
        PickCsv("first.csv", "Client,Farm,Field,Area\nJones,South,Flat,80\n");
        WaitForScreen("Flat");
        // A second file picked on the page replaces the first: only its rows are saved.
        File.WriteAllText(Path.Combine(Folder, "Download", "fields.csv"), "Client,Farm,Field,Area\nSmith,North,Creek,40\nSmith,North,Hill,12\n");
        Tap("Button: \uF093");
        Answer("FilePicker", "fields.csv");
        WaitForScreen("Hill");
        Tap("Button: Save");
        Assert.Equal(TormeVan.Common.ResourceStrings.Success, Answer("Alert", "Ok").Title);
        // a client, its farm and two fields
        Assert.Equal(4, _phone.Services.GetRequiredService<IPendingOperationManager>().Pending.PendingList.Count);
    }

    [Fact]
    public void CsvImport_FileWithoutTheAreaColumnShowsTheError()
    {
        Start();
        WaitForMaster();
        PickCsv("noarea.csv", "Client,Farm,Field\nSmith,North,Creek\n");
        var error = Answer("Alert", "Ok");
        Assert.Equal(TormeVan.Common.ResourceStrings.ProblemReadingFile, error.Title);
        // The error message names the missing column in quotes.
        Assert.Contains("'Area'", error.Message);
    }
}
