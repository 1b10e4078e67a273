namespace Velmezo.SD7.App.Maui.Features.Dashboard.Pages;

public partial class DashboardPage : BasePage
{
    public DashboardPage(
        DashboardPageViewModel vm)
        : base()
    {
        InitializeComponent();

        // Bindings declared in XAML resolve against this view model once set.
        this.BindingContext = vm;
    }

    // The steer buttons run the view model's press commands while held and its release commands
    // when let go.
    private void SteerDecreasePressed(object sender, EventArgs e) => Run(ClickDecrease(BindingContext as DashboardPageViewModel));

    private void SteerDecreaseReleased(object sender, EventArgs e) => Run(ReleaseDecrease(BindingContext as DashboardPageViewModel));

    private void SteerIncreasePressed(object sender, EventArgs e) => Run(ClickIncrease(BindingContext as DashboardPageViewModel));

    private void SteerIncreaseReleased(object sender, EventArgs e) => Run(ReleaseIncrease(BindingContext as DashboardPageViewModel));

    private static void Run((System.Windows.Input.ICommand Command, bool IsTrigger) click)
    {
        if (click.IsTrigger && click.Command.CanExecute(null))
            click.Command.Execute(null);
    }
}
