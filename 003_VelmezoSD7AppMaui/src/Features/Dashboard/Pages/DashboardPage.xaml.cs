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
}
