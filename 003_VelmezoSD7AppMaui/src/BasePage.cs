/*
 * Base page that forwards appearing and disappearing to a BaseViewModel binding context, hides the
 * Shell tab bar and takes over the hardware back button.
 */
namespace Velmezo.SD7.App.Maui
{

    public abstract class BasePage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is BaseViewModel vm)
            {
                // The task is not awaited, so OnAppearing returns before an async override
                // finishes.
                vm.OnAppearingAsync();
            }
            
            Shell.SetTabBarIsVisible(this, false);
        }

        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            base.OnNavigatedFrom(args);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            if (BindingContext is BaseViewModel vm)
            {
                vm.OnDisappearingAsync();
            }
        }
        
        /// <summary>
        /// Returning true marks the press as handled; with only one page on the stack it goes to
        /// the absolute DashboardPage route instead of popping.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Shell.Current.Navigation.NavigationStack.Count > 1)
            {
                Shell.Current.Navigation.PopAsync();
            }
            else
            {
                Shell.Current.GoToAsync("//DashboardPage");
            }

            return true;
        }
    }
}
