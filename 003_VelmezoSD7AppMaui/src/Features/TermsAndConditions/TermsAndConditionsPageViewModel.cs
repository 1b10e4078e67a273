/*
 * Drives the terms page. Accepted mirrors the stored flag, and OnAcceptedChanged writes each
 * change back to it. OnAppearingAsync reloads the flag and hides the title once the terms are
 * accepted. The accept command stores true and then goes to the dashboard.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Velmezo.SD7.App.Maui.Features.TermsAndConditions;

public partial class TermsAndConditionsPageViewModel : NavigationAwareBaseViewModel
{
    [ObservableProperty]
    private bool _accepted;
    private IVelmezoSavedProperties SavedProperties { get; set; }

    [ObservableProperty]
    private bool _titleVisible = true;

    public TermsAndConditionsPageViewModel(IAppNavigator appNavigator, IVelmezoSavedProperties velmezoSavedProperties) : base(appNavigator)
    {
        SavedProperties = velmezoSavedProperties;
    }

    [RelayCommand]
    private async Task AcceptTermsAndConditions()
    {
        SavedProperties.AcceptedTermsAndConditions = true;

        // The leading // makes this an absolute Shell route, so the dashboard replaces the current
        // navigation stack.
        await Shell.Current.GoToAsync("//DashboardPage");

    }

    public override Task OnAppearingAsync()
    {

        // On a change, this assignment runs OnAcceptedChanged, which only writes back the value
        // just read.
        Accepted = SavedProperties.AcceptedTermsAndConditions;
        TitleVisible = !Accepted;

        return base.OnAppearingAsync();

    }

    partial void OnAcceptedChanged(bool oldValue, bool newValue)
    {
        SavedProperties.AcceptedTermsAndConditions = newValue;
    }
}
