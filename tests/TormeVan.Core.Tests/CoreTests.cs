using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using System.IO.Compression;
using System.Net;
using MimeKit;
using netDumbster.smtp;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.Email;
using TormeVan.Core.Exceptions;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using Xunit;

namespace TormeVan.Core.Tests;

public class CoreTests
{
    // The syncer started as the app's shell starts it; the stand-in grants master mode (its values
    // file mirrors the key the app writes into the stored key).
    private static async Task<IMasterDataSyncer> SyncedAsMaster(Core core)
    {
        var syncer = core.Get<IMasterDataSyncer>();
        await syncer.StartMasterDataSyncer();
        Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.Hold, Core.Wait), syncer.CurrentState.ToString());
        return syncer;
    }

    // Presses a button of the next dialog of that kind, as a person on the phone would.
    private static OpenDialog Answer(string kind, string button, string text = null)
    {
        var open = (UserDialogsImpl)UserDialogs.Instance;
        OpenDialog dialog = null;
        Assert.True(SpinWait.SpinUntil(() => (dialog = open.Open.FirstOrDefault(d => d.Kind == kind)) != null, Core.Wait), "no " + kind);
        Assert.True(dialog.Answer(button == null ? 0 : dialog.Buttons.ToList().IndexOf(button), text), $"{dialog.Title}: {dialog.Message}");
        return dialog;
    }

    [Fact]
    public async Task ArchiveOfActiveDataIsListedAndReadBackAndActiveDataIsCleared()
    {
        using var core = new Core();
        await SyncedAsMaster(core);
        core.StandIn.Execute("set MERLIN_WEIGHT@32 0x0101"); // both Merlins online
        var manager = core.Get<IMasterDataManager>();
        var crop = manager.FarmInfo.Crops.First();
        var unload = new Load { Id = Guid.NewGuid(), Weight = 12345, CropId = crop.Id, StartDateTime = DateTime.UtcNow.AddMinutes(-5), EndDateTime = DateTime.UtcNow };
        await manager.AddUnloadsToUnloadList(new List<ILoad> { unload });
        Assert.Single(manager.ViewableUnloads);
        Assert.True(SpinWait.SpinUntil(() => core.Get<TormeVan.Parameters.Merlin.IMerlinWeightParameter>().Merlin2Online, Core.Wait));

        var archiving = core.Get<IArchiveService>().ArchiveActiveData();
        Answer("Confirm", TormeVan.Common.ResourceStrings.ArchiveData);
        Answer("Prompt", "Save", "Harvest 1");
        var done = Answer("Alert", null);
        await archiving;
        Assert.True(TormeVan.Common.ResourceStrings.Archived == done.Title, done.Message);

        var archives = core.Get<IGetArchiveService>();
        var header = Assert.Single(archives.GetArchiveHeaders());
        Assert.Equal("Harvest 1", header.Name);
        var data = await archives.LoadArchiveDataForHeader(header);
        // The unload took its crop's name when it was added.
        Assert.Contains(data.Unloads, u => u.Id == unload.Id && u.Weight == 12345 && u.CropName == crop.Name);
        Assert.Empty(manager.ViewableUnloads);
    }

    [Fact]
    public async Task AddedBinIsQueuedSavedAndAfterExecutionReadBackFromTheController()
    {
        using var core = new Core();
        var syncer = await SyncedAsMaster(core);
        var pending = core.Get<IPendingOperationManager>();
        var bin = new Bin { Id = Guid.NewGuid(), Name = "East bin", VolumeCapacityBushels = 5000, LastModifiedDate = DateTime.UtcNow };

        await pending.QueueOperation(new FarmOperation(FarmOperationType.AddBin, bin));
        Assert.True(File.Exists(Path.Combine(core.Folder, "Velmezo_SyvoFen", "Master_Data", "0", "pendingOperations.bin")));
        Assert.Equal(MasterDataState.RequestExecutePermission, syncer.CurrentState);

        pending.GrantExecutePermission();
        Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.Hold && !pending.PendingItemsExist, Core.Wait), syncer.CurrentState.ToString());

        // The farm info read back from the controller's file holds the bin.
        var readBack = core.Get<IMasterDataFileIO>();
        Assert.Equal(Core.Success, (await readBack.PullFarmInfoFromController()).ResultCode);
        var manager = core.Get<IMasterDataManager>();
        Assert.True(await manager.TryUpdateFromTemporaryFile(TormeVan.Common.Enums.MasterDataFile.FarmInfo));
        Assert.Contains(manager.FarmInfo.Bins, b => b.Id == bin.Id && b.Name == "East bin");
        Assert.True(File.Exists(Path.Combine(core.Folder, "controller", "farmInfo.bin")));
    }

    [Fact]
    public void CsvOfClientsFarmsAndFieldsImportsIntoFieldsWithTheirFarmAndClient()
    {
        using var core = new Core();
        var csv = "Client,Farm,Field,Area\nSmith,North,Creek,40\nSmith,North,Hill,12\nJones,South,Flat,80\n";
        var fields = core.Get<IImportService>().GetFieldsWithFarmAndClient(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(csv))).ToList();

        Assert.Equal(new[] { "Creek", "Hill", "Flat" }, fields.Select(f => f.Name));
        Assert.Equal(40, fields[0].Acres);
        Assert.Equal(("North", "Smith"), (fields[1].Farm.Name, fields[1].Farm.Client.Name));
        Assert.Same(fields[0].Farm, fields[1].Farm);
        Assert.Equal(("South", "Jones"), (fields[2].Farm.Name, fields[2].Farm.Client.Name));
    }

    [Fact]
    public void CsvWithoutTheAreaColumnRaisesInvalidHeader()
    {
        using var core = new Core();
        var csv = "Client,Farm,Field\nSmith,North,Creek\n";
        var e = Assert.Throws<InvalidCsvImportHeaderException>(() =>
            core.Get<IImportService>().GetFieldsWithFarmAndClient(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(csv))).ToList());
        Assert.Contains("area", e.Message);
    }

    [Fact]
    public void DiagnosticsEmailArrivesWithTheAppFilesAttached()
    {
        using var core = new Core();
        using var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        core.Preferences.Set("SmtpHost", "127.0.0.1");
        core.Preferences.Set("SmtpPort", smtp.Configuration.Port);
        core.Preferences.Set("SmtpTls", false);
        var logs = Directory.CreateDirectory(Path.Combine(core.Folder, "Velmezo_SyvoFen", "App_Logs")).FullName;
        File.WriteAllText(Path.Combine(logs, "app.log"), "started");

        Assert.True(core.Get<IDiagnosticsEmailer>().SendDiagnostics("cart stopped weighing"));

        var mail = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Assert.Single(smtp.ReceivedEmail).Data)));
        Assert.Contains("cart stopped weighing", mail.HtmlBody);
        var zip = (MimePart)Assert.Single(mail.Attachments);
        var bytes = new MemoryStream();
        zip.Content.DecodeTo(bytes);
        using var archive = new ZipArchive(bytes);
        Assert.Contains(archive.Entries, e => e.FullName.EndsWith("App_Logs/app.log"));
    }

    [Fact]
    public void DiagnosticsEmailToAServerThatIsNotThereReportsTheFailure()
    {
        using var core = new Core();
        core.Preferences.Set("SmtpHost", "127.0.0.1");
        core.Preferences.Set("SmtpPort", 1);
        core.Preferences.Set("SmtpTls", false);
        var emailer = core.Get<IDiagnosticsEmailer>();
        string failure = null;
        emailer.EmailSendFailed += (s, e) => failure = e;

        Assert.False(emailer.SendDiagnostics());
        Assert.NotNull(failure);
    }
}
