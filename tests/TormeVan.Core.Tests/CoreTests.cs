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
    // The syncer started as the app's shell starts it; the stand-in takes the app's master key
    // as a controller does when it grants master mode.
    private static async Task<IMasterDataSyncer> SyncedAsMaster(Core core)
    {
        var syncer = core.Get<IMasterDataSyncer>();
        await syncer.StartMasterDataSyncer();
        Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.ApplyConnection, Core.Wait), syncer.CurrentState.ToString());
        core.StandIn.Execute($"set MODE_KEY {core.Get<IOperationModeManager>().MasterKey}");
        Assert.True(SpinWait.SpinUntil(() => syncer.CurrentState == MasterDataState.Hold, Core.Wait), syncer.CurrentState.ToString());
        return syncer;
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
}
