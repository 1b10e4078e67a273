namespace Velmezo.SD7.App.Maui;

/// <summary>
/// The application: its window holds the one AppShell the services keep. The shell is taken when
/// the window is made, so its XAML finds the application's resources.
/// </summary>
public partial class App : Application
{
    private readonly IServiceProvider _services;

    public App(IServiceProvider services)
    {
        _services = services;
        services.GetRequiredService<ILocalFileIO>().InitializeFolderStucture();
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        return new Window(_services.GetRequiredService<AppShell>());
    }
}
