// A plain stand-in for the cloud service (see CloudServer): serves on 127.0.0.1.
// Usage: CloudStandIn [port (default 5080)]
using CloudStandIn;

var server = new CloudServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
await server.StartAsync();
Console.WriteLine($"Cloud stand-in listening on {server.Url}");
await server.WaitForShutdownAsync();
