using TormeVan.Cloud.Models;

namespace TormeVan.Cloud.Services;

/// <summary>
/// Interface for Pusher WebSocket service
/// </summary>
public interface IPusherService
{
    /// <summary>
    /// Gets whether the service is connected to Pusher
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Event triggered when connection status changes
    /// </summary>
    event Action<bool>? ConnectionStatusChanged;
    
    /// <summary>
    /// Event triggered when data is received from Pusher
    /// </summary>
    event EventHandler<IosCloudRealtimeData>? RealtimeDataReceived;
    
    /// <summary>
    /// Event triggered when accumulated field totals are received from Pusher
    /// </summary>
    event EventHandler<AccumulatedFieldTotalsResponse>? AccumulatedFieldTotalsReceived;
    
    /// <summary>
    /// Event triggered when accumulated truckload totals are received from Pusher
    /// </summary>
    event EventHandler<AccumulatedTruckloadTotalsResponse>? AccumulatedTruckloadTotalsReceived;
    
    /// <summary>
    /// Event triggered when accumulated bin totals are received from Pusher
    /// </summary>
    event EventHandler<AccumulatedBinTotalsResponse>? AccumulatedBinTotalsReceived;
    
    /// <summary>
    /// Event triggered when a perform cloud sync request is received
    /// </summary>
    event EventHandler<string>? PerformCloudSync;
    
    /// <summary>
    /// Event triggered when a clear event is received
    /// </summary>
    event EventHandler<string>? ClearEventReceived;
    
    /// <summary>
    /// Connects to Pusher using a channel for the device
    /// </summary>
    Task ConnectAsync();
    
    /// <summary>
    /// Connects to Pusher using a channel for a specific Bearer Token
    /// </summary>
    Task ConnectAsync(string bearerToken, string userProfileId);
    
    /// <summary>
    /// Safely connects to Pusher with a retry mechanism
    /// </summary>
    Task SafeConnectAsync(string bearerToken, string userProfileId, int maxAttempts = 100, int delaySeconds = 30);
    
    /// <summary>
    /// Authenticates the user
    /// </summary>
    Task<bool> AuthenticateAsync(string email, string password);
    
    /// <summary>
    /// Binds a handler for the specified event.
    /// </summary>
    /// <param name="eventName">Pusher event name</param>
    /// <param name="onEventReceived">The received event's payload.</param>
    void BindEvent(string eventName, Action<string> onEventReceived);
    
    /// <summary>
    /// Disconnects from Pusher
    /// </summary>
    Task DisconnectAsync();
}
