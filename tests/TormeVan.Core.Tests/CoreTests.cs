using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using System.IO.Compression;
using System.Net;
using MimeKit;
using netDumbster.smtp;
using TormeVan.Cloud.Responses;
using TormeVan.Cloud.Services;
using TormeVan.Common.DataModels;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.Email;
using TormeVan.Core.Exceptions;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Operations.Uef;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.UefOperations;
using Xunit;

namespace TormeVan.Core.Tests;

public class CoreTests
{
    // The syncer started as the app's shell starts it; the stand-in grants master mode (its values
    // file mirrors the key the app writes into the stored key).
    private static async Task<IMasterDataSyncer> SyncedAsMaster(Core core)
    {
        // The syncer must be started and reach Hold before master data is read or operations are
        // queued. On timeout, the assertion message shows the state it stopped in.
        var syncer = core.Get<IMasterDataSyncer>();
        await syncer.StartMasterDataSyncer();
        Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.Hold, Core.Wait), syncer.CurrentState.ToString());
        return syncer;
    }

    // Presses a button of the next dialog of that kind, as a person on the phone would.
    private static OpenDialog Answer(string kind, string button, string text = null)
    {
        // The dialog service is the harness's UserDialogsImpl, whose Open list holds dialogs still
        // waiting for an answer.
        var open = (UserDialogsImpl)UserDialogs.Instance;
        OpenDialog dialog = null;
        // Polls until a dialog of that kind is open, up to Core.Wait.
        Assert.True(SpinWait.SpinUntil(() => (dialog = open.Open.FirstOrDefault(d => d.Kind == kind)) != null, Core.Wait), "no " + kind);
        // A null button presses the first button (index 0). Otherwise the button's index in the
        // dialog's button list is pressed. If the answer is not taken, the dialog's title and
        // message are reported.
        Assert.True(dialog.Answer(button == null ? 0 : dialog.Buttons.ToList().IndexOf(button), text), $"{dialog.Title}: {dialog.Message}");
        return dialog;
    }

    [Fact]
    public async Task ArchiveOfActiveDataIsListedAndReadBackAndActiveDataIsCleared()
    {
        using var core = new Core();
        await SyncedAsMaster(core);
        // Sets the weight parameter so that the test's waits on Merlin2Online can pass.
        core.StandIn.Execute("set MERLIN_WEIGHT@32 0x0101"); // both Merlins online
        var manager = core.Get<IMasterDataManager>();
        var crop = manager.FarmInfo.Crops.First();
        var unload = new Load { Id = Guid.NewGuid(), Weight = 12345, CropId = crop.Id, StartDateTime = DateTime.UtcNow.AddMinutes(-5), EndDateTime = DateTime.UtcNow };
        await manager.AddUnloadsToUnloadList(new List<ILoad> { unload });
        Assert.Single(manager.ViewableUnloads);
        // Archiving is only started once the second unit is reported online.
        Assert.True(SpinWait.SpinUntil(() => core.Get<TormeVan.Parameters.Merlin.IMerlinWeightParameter>().Merlin2Online, Core.Wait));

        // The archive flow waits on a confirm, a name prompt and a final alert, so it is started
        // without awaiting, answered in that order, and awaited afterwards.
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
        // Archiving clears the active unloads.
        Assert.Empty(manager.ViewableUnloads);

        // A transfer added to the opened archive is kept and written to disk with it.
        var opened = core.Get<IArchiveDataManager>();
        // The loaded archive is opened for editing. A transfer added to it must be on the opened
        // archive and also on disk, as a fresh load of the same header shows.
        opened.SetArchive(new TormeVan.Core.Archives.DataModels.Archive { Header = header, Data = data });
        var transfer = new BinTransfer { Id = Guid.NewGuid(), Weight = 1000 };
        await opened.AddTransfersToTransferList(new List<BinTransfer> { transfer });
        Assert.Contains(opened.Transfers, t => t.Id == transfer.Id);
        Assert.Contains((await archives.LoadArchiveDataForHeader(header)).BinTransfers, t => t.Id == transfer.Id && t.Weight == 1000);
    }

    [Fact]
    public async Task AddedBinIsQueuedSavedAndAfterExecutionReadBackFromTheController()
    {
        using var core = new Core();
        var syncer = await SyncedAsMaster(core);
        var pending = core.Get<IPendingOperationManager>();
        var bin = new Bin { Id = Guid.NewGuid(), Name = "East bin", VolumeCapacityBushels = 5000, LastModifiedDate = DateTime.UtcNow };

        // Queuing writes the pending operations file in Master_Data/0 and moves the syncer to
        // asking for execute permission, before anything runs.
        await pending.QueueOperation(new FarmOperation(FarmOperationType.AddBin, bin));
        Assert.True(File.Exists(Path.Combine(core.Folder, "Velmezo_SyvoFen", "Master_Data", "0", "pendingOperations.bin")));
        Assert.Equal(MasterDataState.RequestExecutePermission, syncer.CurrentState);

        pending.GrantExecutePermission();
        // Granting permission lets the syncer run the queue. It is done when it is back at Hold
        // with nothing pending.
        Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.Hold && !pending.PendingItemsExist, Core.Wait), syncer.CurrentState.ToString());

        // The farm info read back from the controller's file holds the bin.
        // The syncer may take the pulled temporary file first, so the pull is tried again until this read takes it.
        var readBack = core.Get<IMasterDataFileIO>();
        var manager = core.Get<IMasterDataManager>();
        var read = false;
        // Up to five pull-and-update attempts. Each needs a successful pull and the update from
        // the temporary file to succeed.
        for (var attempt = 0; attempt < 5 && !read; attempt++)
            read = (await readBack.PullFarmInfoFromController()).ResultCode == Core.Success
                   && await manager.TryUpdateFromTemporaryFile(TormeVan.Common.Enums.MasterDataFile.FarmInfo);
        Assert.True(read);
        Assert.Contains(manager.FarmInfo.Bins, b => b.Id == bin.Id && b.Name == "East bin");
        Assert.True(File.Exists(Path.Combine(core.Folder, "controller", "farmInfo.bin")));

        // An empty farm info file on the controller is refused, and the local farm info stays.
        File.WriteAllBytes(Path.Combine(core.Folder, "controller", "farmInfo.bin"), []);
        Assert.Equal(Core.Success, (await readBack.PullFarmInfoFromController()).ResultCode);
        Assert.False(await manager.TryUpdateFromTemporaryFile(TormeVan.Common.Enums.MasterDataFile.FarmInfo).WaitAsync(Core.Wait));
        // Reloading from the local file shows that the refused update left the stored farm info
        // with the bin.
        await manager.InitializeFarmInfoFromFile();
        Assert.Contains(manager.FarmInfo.Bins, b => b.Id == bin.Id && b.Name == "East bin");
    }

    [Fact]
    public async Task UnloadsIntoOneCompartmentAllTakeItsNamesAndAnIdInTwoUnloadFilesIsRenewedOnTheLaterCopy()
    {
        using var core = new Core();
        await SyncedAsMaster(core);
        var manager = core.Get<IMasterDataManager>();
        var truck = new Truck { Id = Guid.NewGuid(), Name = "Semi" };
        var compartment = new Truck { Id = Guid.NewGuid(), Name = "Front", ParentId = truck.Id };
        truck.Compartments.Add(compartment);
        manager.FarmInfo.Trucks.Add(truck);
        // Links each compartment to its truck, which the unload naming below needs in order to
        // find the parent truck.
        manager.FarmInfo.UpdateParentReferences(null); // as a farm info read in links them
        // Two unloads into the same compartment both take its name and its truck's.
        var unloads = new List<ILoad> { new Load { Id = Guid.NewGuid(), TruckId = compartment.Id }, new Load { Id = Guid.NewGuid(), TruckId = compartment.Id } };
        await manager.AddUnloadsToUnloadList(unloads);
        Assert.All(unloads, u => Assert.Equal(("Front", truck.Id, "Semi"), (u.CompartmentName, u.ParentTruckId, u.ParentTruckName)));

        // The same id read from a second unload file: the later copy gets a new id, the first keeps its own.
        var first = unloads[0];
        var id = first.Id;
        // Same id with the next FileIndex, as if read from a second unload file.
        var copy = new Load { Id = id, FileIndex = first.FileIndex + 1 };
        manager.Loads.AddUnload(copy);
        // AssignNewId keeps the copy from the earlier file and gives the later one a new id.
        await core.Get<IUefOperations>().AssignNewId(new UefOperation { Action = TormeVan.Common.Enums.SimpleAction.AssignNewId }, manager);
        Assert.Equal(id, first.Id);
        Assert.NotEqual(id, copy.Id);
    }

    // The cart's transformer as the cloud sync page starts it, the cart saved as the app saves it on connecting.
    private static ITransformerService Transformer(Core core)
    {
        // The cart identification is saved before the transformation service is initialized. The
        // second constructor argument is passed as null.
        new TormeVan.Core.CartIds.CartIds(core.Get<TormeVan.Parameters.Cart.ICartParameter>(), null, core.Get<TormeVan.Common.SavedProperties.IVelmezoSavedProperties>(),
            core.Get<RenviRio.Communication.IDeviceConnection>(), core.Get<TormeVan.Parameters.CurrentControllerFarmInfo.ICurrentControllerFarmInfoParameter>()).SaveCartIdentification();
        var transformer = core.Get<ITransformerService>();
        transformer.InitializeTransformationService();
        return transformer;
    }

    /// <summary>
    /// Flattens each object type to a line of its compared values, with dates in round-trip format,
    /// so sent and returned objects can be compared as unordered strings. Any other type gives an
    /// empty string.
    /// </summary>
    private static string Values(object o) => o switch
    {
        Client c => $"client {c.Id} {c.Name} {c.LastModifiedDate:O}",
        Farm.FarmObjects.Farm f => $"farm {f.Id} {f.Name} {f.ParentId} {f.LastModifiedDate:O}",
        Field f => $"field {f.Id} {f.Name} {f.ParentId} {f.Area.Acres} {f.LastModifiedDate:O}",
        Truck t => $"truck {t.Id} {t.Name} {t.WeightCapacityKg} {t.WeightAlarm1Kg} {t.WeightAlarm2Kg} {t.WeightAlarm3Kg} {t.WeightAlarm4Kg} {t.TruckloadId} {t.LastModifiedDate:O}",
        Bin b => $"bin {b.Id} {b.Name} {b.VolumeCapacityBushels} {b.LastModifiedDate:O}",
        Crop c => $"crop {c.Id} {c.Name} {c.Density} {c.Moisture} {c.Temperature} {c.LastModifiedDate:O}",
        Load u => $"unload {u.Id} {u.Weight} {u.CropId} {u.CropName} {u.CropMoisture} {u.FieldId} {u.FieldName} {u.TruckId} {u.BinId} {u.StartDateTime:O} {u.EndDateTime:O} {u.LastModifiedDate:O}",
        _ => ""
    };

    [Fact]
    public async Task SyvofenCloudTransformationServiceTurnsFarmObjectsToCloudObjectsAndBackUnchanged()
    {
        var date = new DateTime(2026, 9, 1, 8, 30, 0, DateTimeKind.Utc);
        var client = new Client { Id = Guid.NewGuid(), Name = "Miller", LastModifiedDate = date };
        var farm = new Farm.FarmObjects.Farm { Id = Guid.NewGuid(), Name = "North", ParentId = client.Id };
        var field = new Field { Id = Guid.NewGuid(), Name = "Creek", ParentId = farm.Id, Area = new AreaData { Acres = 40.5 }, LastModifiedDate = date };
        var truck = new Truck { Id = Guid.NewGuid(), Name = "Semi", WeightCapacityKg = 30000, WeightAlarm1Kg = 25000, WeightAlarm4Kg = 29000, TruckloadId = Guid.NewGuid(), LastModifiedDate = date };
        var bin = new Bin { Id = Guid.NewGuid(), Name = "East bin", VolumeCapacityBushels = 5000, LastModifiedDate = date };
        var crop = new Crop { Id = Guid.NewGuid(), Name = "Barley", Density = 0.618, Moisture = 14.5, Temperature = 12.3, LastModifiedDate = date };
        var offset = new MoistureOffset { CropId = crop.Id, Offset = 0.5, LastModifiedDate = date };
        var unload = new Load { Id = Guid.NewGuid(), Weight = 12345, CropId = crop.Id, CropMoisture = 14.5, FieldId = field.Id, TruckId = truck.Id, BinId = bin.Id, StartDateTime = date, EndDateTime = date.AddMinutes(4), LastModifiedDate = date };
        var ids = new[] { client.Id, farm.Id, field.Id, truck.Id, bin.Id, crop.Id, unload.Id };
        List<string> sentObjects;
        FarmDataSyncContainer cloud;
        // The first core builds the data and sends it. The second, fresh core receives the cloud's
        // copy.
        using (var core = new Core())
        {
            var syncer = await SyncedAsMaster(core);
            var pending = core.Get<IPendingOperationManager>();
            // All adds, including the moisture offset for the crop, are queued at once and then
            // run under one granted permission.
            await pending.QueueOperations(new List<IPendingOperation>
            {
                new FarmOperation(FarmOperationType.Add, client), new FarmOperation(FarmOperationType.Add, farm), new FarmOperation(FarmOperationType.Add, field),
                new FarmOperation(FarmOperationType.Add, truck), new FarmOperation(FarmOperationType.Add, bin), new FarmOperation(FarmOperationType.Add, crop),
                new FarmOperation(FarmOperationType.Add, offset)
            });
            pending.GrantExecutePermission();
            Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.Hold && !pending.PendingItemsExist, Core.Wait), syncer.CurrentState.ToString());
            var manager = core.Get<IMasterDataManager>();
            await manager.AddUnloadsToUnloadList(new List<ILoad> { unload });
            var farmInfo = manager.FarmInfo;
            // Only the seven objects created here are kept, picked out by their ids, so default
            // records are left out of the comparison.
            sentObjects = farmInfo.Clients.Concat<object>(farmInfo.Farms).Concat(farmInfo.Fields).Concat(farmInfo.Trucks).Concat(farmInfo.Bins)
                .Concat(farmInfo.Crops).Concat(manager.Loads.GetAllUnloads()).Where(o => ids.Contains((Guid)((dynamic)o).Id)).Select(Values).ToList();

            // A first sync: the cloud holds nothing, so the cart sends all it has.
            var transformer = Transformer(core);
            // An empty checksum response means the cloud holds nothing, so every object is sent.
            var sent = await transformer.TransformControllerDataToCloudDataSyncContainer(new ChecksumResponse());
            cloud = new FarmDataSyncContainer
            {
                Clients = sent.ClientChecksums, Farms = sent.FarmChecksums, Fields = sent.FieldChecksums, Trucks = sent.TruckChecksums,
                Bins = sent.BinChecksums, Crops = sent.CropChecksums, Unloads = sent.UnloadChecksums
            };

            // The offsets sent, back from the cloud unchanged, give no operation; a changed one gives one edit.
            Assert.Contains(sent.CropMoistureOffsetChecksums, o => o.Id == crop.Id);
            // Offsets that come back from the cloud unchanged produce no operation.
            Assert.Empty(transformer.TransformFarmDataFromCloudToPendingOperations(new FarmDataSyncContainer { CropMoistureOffsets = sent.CropMoistureOffsetChecksums }));
            // A later LastModifiedDate and a new offset of 1.5 produce exactly one Edit, carrying
            // that crop id and offset.
            var changed = new TormeVan.Cloud.Models.MoistureOffset(true) { Id = crop.Id, Offset = 1.5, LastModifiedDate = date.AddDays(1) };
            var edit = (FarmOperation)Assert.Single(transformer.TransformFarmDataFromCloudToPendingOperations(new FarmDataSyncContainer { CropMoistureOffsets = [changed] }));
            Assert.Equal((FarmOperationType.Edit, crop.Id, 1.5), (edit.OperationType, edit.Offset.CropId, edit.Offset.Offset));
        }

        // The cloud's records, on a cart that lacks them, become the operations that add the same objects.
        using (var core = new Core())
        {
            await SyncedAsMaster(core);
            var operations = Transformer(core).TransformFarmDataFromCloudToPendingOperations(cloud).ToList();
            // Each operation becomes a pair of "is an add" and the object it carries. For a farm
            // operation, that object is the first non-null of client, farm, field, truck, bin or
            // crop. Unloads come back as UefOperations, where Added and NewEntry stand for the
            // same.
            var back = operations.Where(o => ids.Contains(o.Id)).Select(o => o is FarmOperation f
                ? (f.OperationType == FarmOperationType.Add, (object)f.Client ?? (object)f.Farm ?? (object)f.Field ?? (object)f.Truck ?? (object)f.Bin ?? f.Crop)
                : (((UefOperation)o).Action == TormeVan.Common.Enums.SimpleAction.Added, ((UefOperation)o).NewEntry)).ToList();
            Assert.Equal(7, sentObjects.Count);
            Assert.All(back, b => Assert.True(b.Item1, Values(b.Item2)));
            // Sorted value strings must match, so each object comes back with the same values,
            // whatever the order of the operations.
            Assert.Equal(sentObjects.Order(), back.Select(b => Values(b.Item2)).Order());
        }
    }

    [Fact]
    public void CsvOfClientsFarmsAndFieldsImportsIntoFieldsWithTheirFarmAndClient()
    {
        using var core = new Core();
        // A header and three rows. Two rows share client Smith and farm North.
        var csv = "Client,Farm,Field,Area\nSmith,North,Creek,40\nSmith,North,Hill,12\nJones,South,Flat,80\n";
        var fields = core.Get<IImportService>().GetFieldsWithFarmAndClient(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(csv))).ToList();

        Assert.Equal(new[] { "Creek", "Hill", "Flat" }, fields.Select(f => f.Name));
        Assert.Equal(40, fields[0].Acres);
        Assert.Equal(("North", "Smith"), (fields[1].Farm.Name, fields[1].Farm.Client.Name));
        // Rows with the same client and farm share one Farm instance, not equal copies.
        Assert.Same(fields[0].Farm, fields[1].Farm);
        Assert.Equal(("South", "Jones"), (fields[2].Farm.Name, fields[2].Farm.Client.Name));
    }

    [Fact]
    public void CsvWithoutTheAreaColumnRaisesInvalidHeader()
    {
        using var core = new Core();
        // The header has no Area column, so the import is refused with
        // InvalidCsvImportHeaderException naming "area".
        var csv = "Client,Farm,Field\nSmith,North,Creek\n";
        var e = Assert.Throws<InvalidCsvImportHeaderException>(() =>
            core.Get<IImportService>().GetFieldsWithFarmAndClient(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(csv))).ToList());
        Assert.Contains("area", e.Message);
    }

    [Fact]
    public void DiagnosticsEmailArrivesWithTheAppFilesAttached()
    {
        using var core = new Core();
        // A local SMTP server from netDumbster on a random loopback port. The preferences below
        // point the emailer at it, without TLS.
        using var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        core.Preferences.Set("SmtpHost", "127.0.0.1");
        core.Preferences.Set("SmtpPort", smtp.Configuration.Port);
        core.Preferences.Set("SmtpTls", false);
        // A log file is written in App_Logs so that the attachment has a known entry to check.
        var logs = Directory.CreateDirectory(Path.Combine(core.Folder, "Velmezo_SyvoFen", "App_Logs")).FullName;
        File.WriteAllText(Path.Combine(logs, "app.log"), "started");

        Assert.True(core.Get<IDiagnosticsEmailer>().SendDiagnostics("cart stopped weighing"));

        // The received raw message is parsed with MimeKit, and the one attachment is decoded and
        // opened as a zip archive.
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
        // Port 1 on loopback, where this test expects no server. Sending must return false and
        // raise EmailSendFailed.
        core.Preferences.Set("SmtpPort", 1);
        core.Preferences.Set("SmtpTls", false);
        var emailer = core.Get<IDiagnosticsEmailer>();
        string failure = null;
        emailer.EmailSendFailed += (s, e) => failure = e;

        Assert.False(emailer.SendDiagnostics());
        Assert.NotNull(failure);
    }
}
