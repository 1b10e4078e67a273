/*
 * Declares what a J1939 publish/subscribe client offers: connecting with separate transmit and
 * subscribe connection strings, adding or removing PGN subscriptions, sending messages, and events
 * for received messages, status changes and watchdog failure.
 */
using System;
namespace j1939PubSubClient.Common
{
    public interface Ij1939Client
    {
        bool Connect(string txConnection, string subConnection);
        void SubscribeToPGNs(uint[] pgns);
        void UnSubscribeToPGNs(uint[] pgns);
        bool TxMessage(J1939Message msg);
        event EventHandler<J1939Message> J1939MessageReceived;

        event EventHandler<Boolean> RxStatusChanged;
        event EventHandler<Boolean> TxStatusChanged;
        event EventHandler<Boolean> TxQueueStatusChanged;
        event EventHandler TxRxWatchdogFailed;
        Boolean RxStatus { get; }
        Boolean TxStatus { get; }
        Boolean TxQueueStatus { get; }
    }
}
