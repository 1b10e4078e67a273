// A plain stand-in for the controller device: serves the RenviRio packets on 127.0.0.1.
// Usage: ControllerStandIn [port (default 2000)] [values file: commands as typed on the console]
//        [--files folder: the controller's file system, where firmware is kept too]
// Console commands: set ID VALUE, set ID@N VALUE, show ID, device FIELD VALUE, mute on|off (see ControllerServer.Execute).
using ControllerStandIn;

var filesAt = Array.IndexOf(args, "--files");
var filesFolder = filesAt >= 0 ? Path.GetFullPath(args[filesAt + 1]) : null;
args = args.Where((_, i) => filesAt < 0 || i < filesAt || i > filesAt + 1).ToArray();
var server = new ControllerServer(args.Length > 0 ? int.Parse(args[0]) : 2000, filesFolder);
if (args.Length > 1)
{
    foreach (var line in File.ReadLines(args[1]))
        server.Execute(line);
}

server.Start();
Console.WriteLine($"Controller stand-in listening on 127.0.0.1:{server.Port}" + (filesFolder == null ? string.Empty : $", files in {filesFolder}"));
string command;
while ((command = Console.ReadLine()) != null)
{
    var answer = server.Execute(command);
    if (answer != null)
        Console.WriteLine(answer);
}

// End of input does not end the stand-in: it serves until it is killed.
Thread.Sleep(Timeout.Infinite);
