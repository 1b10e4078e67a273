#:project ../010_j1939PubSubClient/j1939PubSubClient.csproj
// Example for the j1939 client library: a NetMQ publisher on loopback sends a J1939 message
// a second for five seconds; the client subscribes to its PGN and prints what arrives.
// Run: dotnet run examples/J1939Example.cs
using Common.Tools.Background;
using j1939PubSubClient;
using j1939PubSubClient.Common;
using NetMQ;
using NetMQ.Sockets;

var publisher = new PublisherSocket();
int port = publisher.BindRandomPort("tcp://127.0.0.1");
var client = new j1939Client(new DefaultLogs(), new BackgroundThreadPollFactory(), "example");
client.J1939MessageReceived += (s, m) => Console.WriteLine($"received {m}");
client.SubscribeToPGNs([0xF004]);
client.Connect($"tcp://127.0.0.1:{port + 1}", $"tcp://127.0.0.1:{port}");
for (byte i = 0; i < 5; i++)
{
    var msg = new J1939Message(0xF004, 0x00, 0xFF, 6, [i, 0, 0, 0, 0, 0xFF, 0x7D, 0xFF]);
    publisher.SendMoreFrame(BitConverter.GetBytes(msg.PGN)).SendFrame(J1939Message.J1939MessageToBytes(msg));
    Thread.Sleep(1000);
}
publisher.Dispose();
client.Dispose();

class DefaultLogs : Common.Tools.ILogProvider
{
    public Common.Logging.ILog GetLogger<T>() => Common.Logging.LogManager.GetLogger<T>();
}
