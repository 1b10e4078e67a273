using TormeVan.Cloud.Models;
using TormeVan.Common.SavedProperties;

namespace TormeVan.Cloud.Services;

/// <summary>
/// The realtime service: keeps the connection state of the user's private channel, authenticates
/// through the cloud's login and keeps the handlers bound to each event name. The PusherClient
/// package is not served here, so no socket carries events to the handlers.
/// </summary>
public class PusherService : IPusherService
{
    private readonly ICloudRestService _cloudRestService;
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly Dictionary<string, List<Action<string>>> _handlers = new();

    public event Action<bool>? ConnectionStatusChanged;
    public event EventHandler<IosCloudRealtimeData>? RealtimeDataReceived;
    public event EventHandler<AccumulatedFieldTotalsResponse>? AccumulatedFieldTotalsReceived;
    public event EventHandler<AccumulatedTruckloadTotalsResponse>? AccumulatedTruckloadTotalsReceived;
    public event EventHandler<AccumulatedBinTotalsResponse>? AccumulatedBinTotalsReceived;
    public event EventHandler<string>? PerformCloudSync;
    public event EventHandler<string>? ClearEventReceived;

    public PusherService(ICloudRestService cloudRestService, IVelmezoSavedProperties velmezoSavedProperties)
    {
        _cloudRestService = cloudRestService;
        _velmezoSavedProperties = velmezoSavedProperties;
    }

    public bool IsConnected { get; private set; }

    /// <summary>Connects the channel saved at the last login.</summary>
    public Task ConnectAsync()
    {
        return Connect(_velmezoSavedProperties.CloudBearerToken);
    }

    public Task ConnectAsync(string bearerToken, string userProfileId)
    {
        return Connect(bearerToken);
    }

    /// <summary>Tries to connect up to maxAttempts times, delaySeconds apart.</summary>
    public async Task SafeConnectAsync(string bearerToken, string userProfileId, int maxAttempts = 100, int delaySeconds = 30)
    {
        for (int attempt = 1; attempt <= maxAttempts && !IsConnected; attempt++)
        {
            await ConnectAsync(bearerToken, userProfileId);
            if (!IsConnected && attempt < maxAttempts)
                await Task.Delay(TimeSpan.FromSeconds(delaySeconds));
        }
    }

    public async Task<bool> AuthenticateAsync(string email, string password)
    {
        return (await _cloudRestService.Login(email, password)).Success;
    }

    public void BindEvent(string eventName, Action<string> onEventReceived)
    {
        lock (_handlers)
        {
            if (!_handlers.TryGetValue(eventName, out var handlers))
                _handlers[eventName] = handlers = new List<Action<string>>();
            handlers.Add(onEventReceived);
        }
    }

    public Task DisconnectAsync()
    {
        SetConnected(false);
        return Task.CompletedTask;
    }

    /// <summary>The private channel is only joined with a bearer token to authorize it.</summary>
    private Task Connect(string bearerToken)
    {
        SetConnected(!string.IsNullOrEmpty(bearerToken));
        return Task.CompletedTask;
    }

    private void SetConnected(bool connected)
    {
        if (IsConnected == connected)
            return;
        IsConnected = connected;
        ConnectionStatusChanged?.Invoke(connected);
    }
}
