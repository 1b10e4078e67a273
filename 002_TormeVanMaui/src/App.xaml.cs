
/*
 * Hosts the app's window around a shell built from the injected view model, and keeps the theme
 * light.
 */
namespace TormeVan.Maui;

public partial class App : Application
{
    private readonly AppShellViewModel _vm;
    public App(AppShellViewModel vm)
    {
        _vm = vm;
        InitializeComponent();

        if (Current == null) return;

        //force light theme until dark theme is enabled
        Current.UserAppTheme = AppTheme.Light;
        // Reapplies light whenever the requested theme changes, so a system switch to dark does
        // not take effect.
        RequestedThemeChanged += (_, __) => Current.UserAppTheme = AppTheme.Light;
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(new AppShell(_vm));
    }

}
