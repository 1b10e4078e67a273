/*
 * Binds the terms-and-conditions acceptance flag to saved properties. Appearing loads the saved
 * flag and hides the title once accepted, and the accept command stores true and then navigates to
 * the dashboard route.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Velmezo.SD7.App.Maui.Features.About.Pages;

public partial class TermsAndConditionsPageViewModel : NavigationAwareBaseViewModel
{
    [ObservableProperty]
    bool _accepted;

    [ObservableProperty]
    bool _titleVisible = true;

    IVelmezoSavedProperties SavedProperties { get; set; }

    public TermsAndConditionsPageViewModel(IAppNavigator appNavigator, IVelmezoSavedProperties velmezoSavedProperties) : base(appNavigator)
    {
        SavedProperties = velmezoSavedProperties;
    }

    [RelayCommand]
    async Task AcceptTermsAndConditions()
    {
        SavedProperties.AcceptedTermsAndConditions = true;

        await Shell.Current.GoToAsync("//DashboardPage");
    }

    public override Task OnAppearingAsync()
    {
        Accepted = SavedProperties.AcceptedTermsAndConditions;
        TitleVisible = !Accepted;

        return base.OnAppearingAsync();
    }

    /// <summary>
    /// The generated hook runs only when Accepted really changes, so loading the saved value on
    /// appearing writes nothing new back.
    /// </summary>
    partial void OnAcceptedChanged(bool oldValue, bool newValue)
    {
        SavedProperties.AcceptedTermsAndConditions = newValue;
    }
}
