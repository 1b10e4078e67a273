// Stand-in for the phone OS: the apps installed on this phone, started by name with commands from stdin:
//   dotnet run --project stubs/PhoneHost -- sd7|tormevan [data folder] < commands.txt
namespace PhoneOs;

static class Program
{
    // Each app's own MauiProgram.CreateMauiApp, passed as a method group (its assembly is the installed package).
    static readonly Dictionary<string, Func<MauiApp>> Apps = new()
    {
        ["sd7"] = Velmezo.SD7.App.Maui.MauiProgram.CreateMauiApp,
        ["tormevan"] = TormeVan.Maui.MauiProgram.CreateMauiApp,
    };

    static int Main(string[] args)
    {
        if (args.Length == 0 || !Apps.TryGetValue(args[0], out var app))
        {
            Console.Error.WriteLine($"usage: PhoneHost {string.Join("|", Apps.Keys)} [data folder] < commands");
            return 2;
        }
        string data = args.Length > 1 ? args[1] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhoneHost", args[0]);
        try
        {
            PhoneHost.RunConsole(app, data, Console.In, Console.Out);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return 1;
        }
    }
}
