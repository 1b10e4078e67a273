using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.MainParameters;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Pages;

public partial class DashboardPage : BasePage
{
    #region Handlers
    /// <summary>
    /// Pushes a value from the view into the view model's main setting; does nothing when there is
    /// no view model or no main parameter yet, so early changes are dropped.
    /// </summary>
    private static void MainParameterChanged(DashboardPageViewModel? viewModel, decimal value)
    {
        if (viewModel is null)
            return;

        if (viewModel.MainParameter is not null)
            viewModel.MainParameter.SteeringValue = value;
    }

    /// <summary>
    /// Returning default yields a null command with IsTrigger false, so a press without a view
    /// model runs nothing.
    /// </summary>
    private static (IAsyncRelayCommand? Command, bool IsTrigger) ClickDecrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerDecreasePressCommand, true);
    }
    
    private static (IAsyncRelayCommand? Command, bool IsTrigger) ClickIncrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerIncreasePressCommand, true);
    }
    
    /// <summary>
    /// Release pairs with the press handlers, using plain relay commands instead of async ones.
    /// </summary>
    private static (IRelayCommand? Command, bool IsTrigger) ReleaseDecrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerDecreaseReleaseCommand, true);
    }
    
    private static (IRelayCommand? Command, bool IsTrigger) ReleaseIncrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerIncreaseReleaseCommand, true);
    }
    #endregion
}
