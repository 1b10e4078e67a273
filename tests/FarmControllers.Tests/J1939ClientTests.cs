using Common.Tools.Background;
using j1939PubSubClient;
using j1939PubSubClient.Common;
using NetMQ;
using NetMQ.Sockets;
using Xunit;

namespace FarmControllers.Tests;

public class J1939ClientTests
{
    [Fact]
    public void Client_ReceivesSubscribedMessage_ThenReportsRxDownAfterSilence()
    {
        var publisher = new PublisherSocket();
        int port = publisher.BindRandomPort("tcp://127.0.0.1");
        var pull = new PullSocket();
        int txPort = pull.BindRandomPort("tcp://127.0.0.1");

        var client = new j1939Client(new TestLogProvider(), new BackgroundThreadPollFactory(), "test", rxTimeoutSec: 1);
        var received = new List<J1939Message>();
        var rxStatuses = new List<bool>();
        client.J1939MessageReceived += (s, m) => { lock (received) received.Add(m); };
        client.RxStatusChanged += (s, st) => { lock (rxStatuses) rxStatuses.Add(st); };
        client.SubscribeToPGNs([0xF004]);
        client.Connect($"tcp://127.0.0.1:{txPort}", $"tcp://127.0.0.1:{port}");

        var sent = new J1939Message(0xF004, 0x00, 0xFF, 6, [1, 2, 3, 4, 5, 6, 7, 8]);
        var other = new J1939Message(0xFEF1, 0x00, 0xFF, 6, [9, 9]);
        var deadline = DateTime.Now.AddSeconds(5);
        while (DateTime.Now < deadline && received.Count == 0)
        {
            // The topic frame is the PGN's bytes, as the client subscribes.
            publisher.SendMoreFrame(BitConverter.GetBytes(other.PGN)).SendFrame(J1939Message.J1939MessageToBytes(other));
            publisher.SendMoreFrame(BitConverter.GetBytes(sent.PGN)).SendFrame(J1939Message.J1939MessageToBytes(sent));
            Thread.Sleep(100);
        }

        Assert.NotEmpty(received);
        Assert.All(received, m => Assert.Equal(0xF004u, m.PGN));
        Assert.Equal(sent.Data, received[0].Data);
        Assert.Equal(6, received[0].Priority);

        // Silence past the rx timeout: the watchdog reports the link down.
        Thread.Sleep(3000);
        Assert.False(client.RxStatus);
        lock (rxStatuses) Assert.Contains(false, rxStatuses);

        // A message the client sends arrives at the tx end.
        client.TxMessage(J1939.GetClaimAddressRequest());
        Assert.True(pull.TryReceiveFrameBytes(TimeSpan.FromSeconds(3), out var bytes));
        Assert.Equal(0xEA00u, J1939Message.BytesToJ1939Message(bytes).PGN);
        // Dispose cleans NetMQ up and waits for every socket, so the test's own close first.
        publisher.Dispose();
        pull.Dispose();
        client.Dispose();
    }
}
