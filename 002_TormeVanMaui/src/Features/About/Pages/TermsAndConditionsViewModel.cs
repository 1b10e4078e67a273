/*
 * Keeps a bindable accepted flag in step with the saved terms-and-conditions setting, reading it
 * on load and writing back every change.
 */
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;

namespace TormeVan.Maui.Features.About.Pages;

public partial class TermsAndConditionsViewModel : BasePageViewModel
{
    private readonly BasePageService _basePageService;

    [ObservableProperty]
    private bool _accepted = false;

    //Constructor
    // ##############################
    public TermsAndConditionsViewModel(BasePageService basePageService) : base(basePageService)
    {
        _basePageService = basePageService;
    }

    public override Task OnLoadedAsync()
    {
        Accepted = _basePageService.VelmezoSavedProperties.AcceptedTermsAndConditions;
        return base.OnLoadedAsync();
    }

    /// <summary>
    /// Runs only when Accepted actually changes, so loading a saved true writes that same value
    /// back, and user toggles persist immediately.
    /// </summary>
    partial void OnAcceptedChanged(bool oldValue, bool newValue)
    {
        _basePageService.VelmezoSavedProperties.AcceptedTermsAndConditions = newValue;
    }
}
