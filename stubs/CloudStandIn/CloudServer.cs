// Stand-in for the cloud service the TormeVan app syncs with (the real one can't be had here):
// an ASP.NET minimal-API server on 127.0.0.1 with the endpoints 005's SyvofenCloudRestService
// and CloudApiService call. Sign-in is plain: a registered user who gives the password gets a
// token, anyone else gets 401. Each account keeps in memory the farm records and stored
// parameters its carts sync, and gives them back on sync and restore.
using System.Globalization;
using Newtonsoft.Json;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Responses;
using TormeVan.Cloud.Services;

namespace CloudStandIn;

public class CloudServer
{
    private class Account(Register registration)
    {
        public Register Registration { get; } = registration;
        public string UserProfileId { get; } = Guid.NewGuid().ToString();
        public FarmDataSyncContainer Data { get; } = new()
        {
            Clients = new(), Farms = new(), Fields = new(), Trucks = new(), Bins = new(), Crops = new(),
            CropMoistureOffsets = new(), Unloads = new(), Transfers = new(), DeletedFarmObjects = new()
        };
        public List<StoredParameter> Parameters { get; } = new();
        public SyncStatusResponse Status { get; } = new() { Status = "Never" };
    }

    private readonly WebApplication _app;
    private readonly Dictionary<string, Account> _accounts = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Account> _tokens = new();

    /// <param name="port">0 picks a free port.</param>
    /// <param name="uplinkEndpoint">The UplinkEndpoint of the app's cloud settings.</param>
    public CloudServer(int port, string uplinkEndpoint = "/api/uplink")
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.ClearProviders();
        _app = builder.Build();

        _app.MapPost(SyvofenCloudRestService.RegisterEndpoint, async (HttpRequest request) => Register(await Read<Register>(request)));
        _app.MapPost(SyvofenCloudRestService.LoginEndpoint, async (HttpRequest request) => Login(await Read<Register>(request)));
        _app.MapGet(SyvofenCloudRestService.RestoreEndpoint, (HttpRequest request) => ForCaller(request, account => Json(account.Data)));
        _app.MapPost(SyvofenCloudRestService.ControllerSyncEndpoint, async (HttpRequest request) =>
        {
            var sent = await Read<DataSyncContainer>(request);
            return ForCaller(request, account => Json(Sync(account, sent)));
        });
        _app.MapGet(SyvofenCloudRestService.AllChecksumsEndpoint, (HttpRequest request) => ForCaller(request, account => Json(Checksums(account, DateTime.MinValue))));
        _app.MapGet(string.Format(SyvofenCloudRestService.ChecksumsEndpoint, "{since}"), (string since, HttpRequest request) =>
            ForCaller(request, account => Json(Checksums(account, DateTime.Parse(since, CultureInfo.InvariantCulture)))));
        _app.MapGet(SyvofenCloudRestService.SyncStatusEndpoint, (HttpRequest request) => ForCaller(request, account => Json(new { data = account.Status })));
        _app.MapPost(SyvofenCloudRestService.ParameterSyncEndpoint, async (HttpRequest request) =>
        {
            var sent = await Read<ParameterSyncContainer>(request);
            return ForCaller(request, account =>
            {
                Store(account.Parameters, sent.StoredParameters, p => p.ParameterId);
                return Json(new ParameterSyncContainer { StoredParameters = account.Parameters });
            });
        });
        _app.MapPost(SyvofenCloudRestService.ClearTruckEndpoint + "{truckId:guid}", (Guid truckId, HttpRequest request) => ForCaller(request, account =>
        {
            var truck = account.Data.Trucks.FirstOrDefault(t => t.Id == truckId);
            if (truck == null)
                return Results.NotFound();
            // The truck's active truckload and its compartments' end; the cart's checksum no longer stands for it.
            foreach (var t in (truck.Compartments ?? new()).Append(truck))
            {
                t.ActiveTruckloadId = Guid.Empty;
                t.Checksum = null;
            }
            return Results.Ok();
        }));
        _app.MapPost(uplinkEndpoint, async (HttpRequest request) =>
        {
            Console.WriteLine("uplink: " + await new StreamReader(request.Body).ReadToEndAsync());
            return Results.Ok();
        });
    }

    /// <summary>The address it serves on, once started.</summary>
    public string Url => _app.Urls.First();

    public Task StartAsync() => _app.StartAsync();

    public Task StopAsync() => _app.StopAsync();

    /// <summary>Ends when the process is told to stop (Ctrl+C, SIGTERM).</summary>
    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    private IResult Register(Register register)
    {
        lock (_accounts)
        {
            string error = string.IsNullOrWhiteSpace(register?.Email) || string.IsNullOrEmpty(register.Password) ? "The email and password are required."
                : register.Password != register.RepeatPassword ? "The passwords do not match."
                : _accounts.ContainsKey(register.Email) ? "The email has already been taken." : null;
            if (error != null)
                return Json(new ErrorResponse { ErrorMessage = error }, StatusCodes.Status422UnprocessableEntity);
            _accounts[register.Email] = new Account(register);
            return Results.Ok();
        }
    }

    private IResult Login(Register credentials)
    {
        lock (_accounts)
        {
            if (credentials?.Email == null || !_accounts.TryGetValue(credentials.Email, out var account) || account.Registration.Password != credentials.Password)
                return Results.Unauthorized();
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = account;
            return Json(new LoginResponse { ApiToken = token, User = new CloudUser { UserProfileId = account.UserProfileId, Email = account.Registration.Email } });
        }
    }

    /// <summary>Answers for the account whose token the request carries; 401 without one.</summary>
    private IResult ForCaller(HttpRequest request, Func<Account, IResult> answer)
    {
        var authorization = request.Headers.Authorization.ToString();
        lock (_accounts)
        {
            return authorization.StartsWith("Bearer ") && _tokens.TryGetValue(authorization["Bearer ".Length..], out var account)
                ? answer(account)
                : Results.Unauthorized();
        }
    }

    /// <summary>Keeps what the cart sent, drops what it deleted, and gives back all the account holds.</summary>
    private static FarmDataSyncContainer Sync(Account account, DataSyncContainer sent)
    {
        var data = account.Data;
        var deleted = data.DeletedFarmObjects;
        Store(data.Clients, sent.ClientChecksums, sent.DeletedClients, FarmConstants.ClientString, deleted);
        Store(data.Farms, sent.FarmChecksums, sent.DeletedFarms, FarmConstants.FarmString, deleted);
        Store(data.Fields, sent.FieldChecksums, sent.DeletedFields, FarmConstants.FieldString, deleted);
        Store(data.Trucks, sent.TruckChecksums, sent.DeletedTrucks, FarmConstants.TruckString, deleted);
        Store(data.Bins, sent.BinChecksums, sent.DeletedBins, FarmConstants.BinString, deleted);
        Store(data.Crops, sent.CropChecksums, sent.DeletedCrops, FarmConstants.CropString, deleted);
        Store(data.CropMoistureOffsets, sent.CropMoistureOffsetChecksums, sent.DeletedCropMoistureOffsets, FarmConstants.OffsetString, deleted);
        Store(data.Unloads, sent.UnloadChecksums, sent.DeletedUnloads, FarmConstants.LoadString, deleted);
        Store(data.Transfers, sent.TransferChecksums, sent.DeletedTransfers, FarmConstants.TransferString, deleted);
        account.Status.Status = "Success";
        account.Status.StatusDate = DateTime.UtcNow;
        return data;
    }

    private static void Store<T>(List<T> held, List<T> sent, List<Guid> deletedIds, string type, List<DeletedFarmObject> deleted) where T : CloudObjectBase
    {
        Store(held, sent, o => o.Id);
        foreach (var id in deletedIds ?? new())
        {
            if (held.RemoveAll(o => o.Id == id) > 0)
                deleted.Add(new DeletedFarmObject { Id = id, Type = type });
        }
    }

    private static void Store<T, TKey>(List<T> held, List<T> sent, Func<T, TKey> key)
    {
        foreach (var o in sent ?? new())
        {
            held.RemoveAll(h => Equals(key(h), key(o)));
            held.Add(o);
        }
    }

    /// <summary>The checksums of the records changed since the given time.</summary>
    private static ChecksumResponse Checksums(Account account, DateTime since)
    {
        var data = account.Data;
        return new ChecksumResponse
        {
            Clients = Details(data.Clients, FarmConstants.ClientString, since),
            Farms = Details(data.Farms, FarmConstants.FarmString, since),
            Fields = Details(data.Fields, FarmConstants.FieldString, since),
            Trucks = Details(data.Trucks, FarmConstants.TruckString, since),
            Bins = Details(data.Bins, FarmConstants.BinString, since),
            Crops = Details(data.Crops, FarmConstants.CropString, since),
            Offsets = Details(data.CropMoistureOffsets, FarmConstants.OffsetString, since),
            Unloads = Details(data.Unloads, FarmConstants.LoadString, since),
            Transfers = Details(data.Transfers, FarmConstants.TransferString, since),
            DeletedItems = data.DeletedFarmObjects.Select(d => d.Id).ToList()
        };
    }

    private static List<ChecksumDetail> Details<T>(List<T> held, string type, DateTime since) where T : CloudObjectBase =>
        held.Where(o => o.LastModifiedDate >= since)
            .Select(o => new ChecksumDetail { Id = o.Id, Checksum = o.Checksum, Type = type, LastModified = o.LastModifiedDate })
            .ToList();

    private static async Task<T> Read<T>(HttpRequest request) =>
        JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync());

    private static IResult Json(object value, int statusCode = StatusCodes.Status200OK) =>
        Results.Content(JsonConvert.SerializeObject(value), "application/json", statusCode: statusCode);
}
