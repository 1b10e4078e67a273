/*
 * Implements IPusherService entirely in memory, with no network connection. The connect and
 * SafeConnect overloads set IsConnected to true and raise ConnectionStatusChanged(true), and
 * DisconnectAsync does the reverse. AuthenticateAsync always reports success. BindEvent hands a
 * fixed JSON payload straight to the callback, but only for "compartment-update". LastEventData
 * keeps the most recent payload so callers can inspect it, and none of the data events declared
 * here is ever raised.
 */
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Services;
using System;
using System.Threading.Tasks;

namespace TormeVan.Cloud
{
    public class FakePusherService : IPusherService
    {
        /// <summary>
        /// Never assigned here and not used by the token-taking SafeConnectAsync overload.
        /// </summary>
        private IPusherService _pusherServiceImplementation;


        public event Action<bool> ConnectionStatusChanged;
        public event EventHandler<IosCloudRealtimeData> RealtimeDataReceived;
        public event EventHandler<AccumulatedFieldTotalsResponse> AccumulatedFieldTotalsReceived;
        public event EventHandler<AccumulatedTruckloadTotalsResponse> AccumulatedTruckloadTotalsReceived;
        public event EventHandler<AccumulatedBinTotalsResponse> AccumulatedBinTotalsReceived;
        public event EventHandler<string> PerformCloudSync;
        public event EventHandler<string> ClearEventReceived;

        /// <summary>
        /// Starts as true, so code that reads it before any ConnectAsync call already sees a
        /// connected state.
        /// </summary>
        public bool IsConnected { get; private set; } = true;

        public string LastEventData { get; private set; } // ✅ Store last event received

        public Task ConnectAsync()
        {
            IsConnected = true;
            ConnectionStatusChanged?.Invoke(true);
            return Task.CompletedTask;
        }

        public Task ConnectAsync(string bearerToken, string userProfileId)
        {
            IsConnected = true;
            ConnectionStatusChanged?.Invoke(true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The retry arguments are ignored; the call completes at once through ConnectAsync.
        /// </summary>
        public Task SafeConnectAsync(string bearerToken, string userProfileId, int maxAttempts = 100, int delaySeconds = 30)
        {
            return ConnectAsync(bearerToken, userProfileId);
        }

        public Task SafeConnectAsync(int maxAttempts = 100, int delaySeconds = 30)
        {
            return ConnectAsync();
        }

        public Task DisconnectAsync()
        {
            IsConnected = false;
            ConnectionStatusChanged?.Invoke(false);
            return Task.CompletedTask;
        }

        public Task<bool> AuthenticateAsync(string email, string password)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// For "compartment-update" the callback runs synchronously, before BindEvent returns. Any
        /// other event name does nothing, and no handler is kept for later.
        /// </summary>
        public void BindEvent(string eventName, Action<string> onEventReceived)
        {
            if (eventName == "compartment-update")
            {
                var fakePayload = "{\"compartmentId\": 123}";

                // Stored before the callback runs, so a handler that reads LastEventData sees this
                // payload.
                LastEventData = fakePayload; // ✅ Store last event data
                onEventReceived(fakePayload);
            }
        }

        /// <summary>
        /// Waits delayMs, then only records payload. It raises no event and calls no callback
        /// passed to BindEvent.
        /// </summary>
        public async Task SimulateIncomingEventAsync(string eventName, string payload, int delayMs = 500)
        {
            await Task.Delay(delayMs);
            LastEventData = payload; // ✅ Store event data for test validation
        }
    }
}
