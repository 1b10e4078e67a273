using System.Net;
using CloudStandIn;
using Microsoft.Extensions.Options;
using Microsoft.Maui.Storage;
using TormeVan.Cloud.ExtensionMethods;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.RestClient;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.SavedProperties;
using Xunit;
using FarmObjects = TormeVan.Farm.FarmObjects;

namespace TormeVan.Cloud.Tests;

/// <summary>
/// Keeps preferences in a dictionary. sharedName is ignored, and Get casts the stored value to T,
/// so reading a key as another type than it was set with throws.
/// </summary>
public class MemoryPreferences : IPreferences
{
    private readonly Dictionary<string, object> _values = new();
    public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(key);
    public void Remove(string key, string sharedName = null) => _values.Remove(key);
    public void Clear(string sharedName = null) => _values.Clear();
    public void Set<T>(string key, T value, string sharedName = null) => _values[key] = value;
    public T Get<T>(string key, T defaultValue, string sharedName = null) => _values.TryGetValue(key, out var v) ? (T)v : defaultValue;
}

public sealed class CloudStandInFixture : IAsyncLifetime
{
    public CloudServer Server { get; } = new(0);
    public Task InitializeAsync() => Server.StartAsync();
    public Task DisposeAsync() => Server.StopAsync();
}

/// <summary>005's REST service and client as the app joins them, pointed at the cloud stand-in.</summary>
public class CloudRestServiceTests(CloudStandInFixture cloud) : IClassFixture<CloudStandInFixture>
{
    private readonly VelmezoSavedProperties _properties = new(new MemoryPreferences()) { CloudBaseUrlOverride = cloud.Server.Url };

    private SyvofenCloudRestService Service()
    {
        var settings = Options.Create(new CloudSettings { ApiBase = "https://cloud.example" });
        return new SyvofenCloudRestService(_properties, new SyvofenCloudRestClient(_properties, settings), settings);
    }

    private async Task<string> RegisterAndLogIn(SyvofenCloudRestService service)
    {
        // A new address on each call, so registering never meets an email taken by another test
        // against the same server.
        var email = Guid.NewGuid() + "@farm.test";
        var registered = await service.Register(new Register { Name = "Grower", Email = email, Password = "harvest", RepeatPassword = "harvest", Carts = new() });
        Assert.True(registered.Success, registered.Message);
        Assert.True((await service.Login(email, "harvest")).Success);
        return email;
    }

    [Fact]
    public async Task Log_in_with_a_registered_user_saves_the_token_and_channel_name()
    {
        var email = await RegisterAndLogIn(Service());

        Assert.False(string.IsNullOrEmpty(_properties.CloudBearerToken));
        Assert.Matches("^private-.+", _properties.CloudPrivateChannelName);
        Assert.Equal(email, _properties.CloudUserEmail);
    }

    [Fact]
    public async Task A_wrong_password_or_a_taken_email_is_refused_with_its_message()
    {
        var service = Service();
        var email = await RegisterAndLogIn(service);
        // The saved token is cleared so the test can show that the failed login leaves it empty.
        _properties.CloudBearerToken = string.Empty;

        var login = await service.Login(email, "wrong");
        // Registering again with an email already in use must fail on the duplicate, even with the
        // other fields left out.
        var again = await service.Register(new Register { Email = email, Password = "x", RepeatPassword = "x" });

        Assert.False(login.Success);
        Assert.Equal(ResourceStrings.CloudLoginUnauthorized, login.Message);
        Assert.Empty(_properties.CloudBearerToken);
        Assert.False(again.Success);
        Assert.Equal("The email has already been taken.", again.Message);
    }

    [Fact]
    public async Task A_sync_sends_the_local_farm_objects_and_a_restore_returns_them()
    {
        var service = Service();
        await RegisterAndLogIn(service);
        var client = new FarmObjects.Client { Id = Guid.NewGuid(), Name = "Miller", LastModifiedDate = new DateTime(2026, 9, 1) };
        var farm = new FarmObjects.Farm { Id = Guid.NewGuid(), Name = "North", ParentId = client.Id, LastModifiedDate = new DateTime(2026, 9, 2) };
        var truck = new FarmObjects.Truck
        {
            Id = Guid.NewGuid(), Name = "Semi", WeightCapacityKg = 30000, WeightAlarm1Kg = 25000, TruckloadId = Guid.NewGuid(),
            LastModifiedDate = new DateTime(2026, 9, 3)
        };
        // The farm objects are converted to their cloud forms, and this same client list is later
        // compared with what the cloud returns.
        var clients = new List<FarmObjects.Client> { client }.ToCloudClients().ToList();
        var trucks = new[] { truck }.ToCloudTrucks().ToList();

        var synced = await service.CartSync(new DataSyncContainer
        {
            ClientChecksums = clients, FarmChecksums = new[] { farm }.ToCloudFarms().ToList(), TruckChecksums = trucks
        });
        var checksums = await service.Checksums();
        var restored = await service.GetRestoreFarmData();

        // The checksum the cloud hands back equals the one computed locally, both in the sync
        // reply and in a later Checksums call.
        Assert.Equal(clients.Single().Checksum, Assert.Single(synced.Clients).Checksum);
        Assert.Equal(clients.Single().Checksum, Assert.Single(checksums.Clients).Checksum);
        Assert.Equal(("Miller", client.LastModifiedDate), (Assert.Single(restored.Clients).Name, restored.Clients[0].LastModifiedDate));
        Assert.Equal((farm.Id, "North", client.Id), (Assert.Single(restored.Farms).Id, restored.Farms[0].Name, restored.Farms[0].ClientId));
        // The truck is converted back from its cloud form so each of its fields can be compared
        // with the original after the round trip.
        var back = Assert.Single(restored.Trucks).FromCloudTruck();
        Assert.Equal((truck.Id, truck.Name, truck.WeightCapacityKg, truck.WeightAlarm1Kg, truck.TruckloadId, truck.LastModifiedDate),
            (back.Id, back.Name, back.WeightCapacityKg, back.WeightAlarm1Kg, back.TruckloadId, back.LastModifiedDate));
        Assert.Equal("Success", (await service.SyncStatus()).Status);
    }

    [Fact]
    public async Task A_sync_with_a_token_the_cloud_does_not_know_is_reported_unauthorized()
    {
        var service = Service();
        _properties.CloudBearerToken = "expired";
        SyvofenCloudResponse reported = null;
        service.UnsuccessfulResponseReceived += (_, response) => reported = response;

        var synced = await service.CartSync(new DataSyncContainer());

        // An unauthorized reply gives a null result, and the status code is reported through
        // UnsuccessfulResponseReceived.
        Assert.Null(synced);
        Assert.Equal(HttpStatusCode.Unauthorized, reported.StatusCode);
    }
}
