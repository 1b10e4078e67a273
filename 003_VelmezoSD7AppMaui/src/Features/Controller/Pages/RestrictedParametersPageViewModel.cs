/*
 * Builds the restricted parameters page's rows by reflection over the parameter interface. It
 * polls that group only while the page is visible.
 */
using Velmezo.SD7.App.Maui.Utils.DataModels;
using Velmezo.SD7.Parameters.RestrictedParameters;

namespace Velmezo.SD7.App.Maui.Features.Controller.Pages;

/// <summary>
/// The controller's restricted parameters, one editable row each; they are polled while the page
/// shows.
/// </summary>
public class RestrictedParametersPageViewModel : NavigationAwareBaseViewModel
{
    private readonly IRestrictedParameter _restrictedParameter;

    public RestrictedParametersPageViewModel(IAppNavigator appNavigator, IRestrictedParameter restrictedParameter) : base(appNavigator)
    {
        _restrictedParameter = restrictedParameter;
        // Each settable property declared on IRestrictedParameter gets one row, and read-only
        // properties get none. Every row reads and writes through the same injected container
        // instance.
        Items = typeof(IRestrictedParameter).GetProperties()
            .Where(p => p.CanWrite)
            .Select(p => new RestrictedParameterSettingItem(restrictedParameter, p))
            .ToList();
    }

    public IReadOnlyList<RestrictedParameterSettingItem> Items { get; }

    public override Task OnAppearingAsync()
    {
        // Setting the flag true on appearing and false on disappearing keeps polling tied to the
        // page's visibility.
        _restrictedParameter.RequestUpdate = true;
        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        _restrictedParameter.RequestUpdate = false;
        return base.OnDisappearingAsync();
    }
}
