/*
 * Runs a cloud sign-up page. The view binds name, email, password and confirmation fields. The
 * Register command packs these into a Register request with the active data container's open date
 * and, when the selected cart id has a saved entry, one Cart built from it. The cloud REST
 * service's reply message appears as a red toast on failure, or as a green one on success, after
 * which the page navigates back. A flag blocks a second registration while one is awaiting its
 * reply.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using System;
using System.Collections.Generic;
using System.Drawing;
// The toasts take System.Drawing colours.
using Color = System.Drawing.Color;
using System.Threading.Tasks;

namespace TormeVan.Maui.Features.CloudSync.Pages;
public partial class CloudRegistrationPageViewModel : BasePageViewModel
{
    private readonly IUserDialogs _userDialogs;
    private readonly ICloudRestService _cloudRestService;
    private readonly IActiveFarmObjects _activeFarmObjects;
    private readonly IHasInternetService _hasInternetService;

    [ObservableProperty]
    private string _email;

    [ObservableProperty]
    private string _password;

    [ObservableProperty]
    private string _confirmPassword;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private bool _hasInternet;

    /// <summary>
    /// NotifyPropertyChangedFor on _hidePassword raises this property's change too, so the icon
    /// binding follows each toggle.
    /// </summary>
    public string ShowPasswordIcon => HidePassword ? FAIcons.FAEye : FAIcons.FAEyeSlash;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowPasswordIcon))]
    private bool _hidePassword = true;

    /// <summary>
    /// Cleared when Register starts and set again after the reply is handled, so taps made while
    /// the request is awaited return at once.
    /// </summary>
    private bool _registrationAllowed = true;

    public CloudRegistrationPageViewModel(
        IUserDialogs userDialogs,
        ICloudRestService cloudRestService,
        IActiveFarmObjects activeFarmObjects,
        IHasInternetService hasInternetService,
        BasePageService basePageService) : base(basePageService)
    {
        _userDialogs = userDialogs;
        _cloudRestService = cloudRestService;
        _activeFarmObjects = activeFarmObjects;
        _hasInternetService = hasInternetService;

        Name = null;
        Email = null;
        Password = null;
        ConfirmPassword = null;
    }

    public override async Task OnAppearingAsync()
    {
        // Rechecked on every appearance, so the flag is fresh when the user comes back to the
        // page.
        HasInternet = await _hasInternetService.CheckForInternetConnection();
    }

    [RelayCommand]
    private async Task Register()
    {
        if (!_registrationAllowed)
        {
            return;
        }

        _registrationAllowed = false;

        // Stays empty when no saved entry matches the selected id, so the request then carries no
        // carts.
        var cartList = new List<Cart>();

        if (VelmezoSavedProperties.CartIds.TryGetValue(VelmezoSavedProperties.SelectedCartGuid, out var selectedCart))
        {
            cartList = new List<Cart>(1)
            {
                new Cart(false)
                {
                    // A new Guid is made on each attempt, and the nickname starts as the cart's
                    // serial number.
                    Id = Guid.NewGuid(),
                    Nickname = selectedCart.CartSerialNumber,
                    SerialNo = selectedCart.CartSerialNumber,
                    ControllerSerialNo = selectedCart.FalconSerialNumber,
                    Ssid = selectedCart.SSID,
                }
            };
        }

        var register = new Register
        {
            Name = Name,
            Email = Email,
            Password = Password,
            RepeatPassword = ConfirmPassword,
            Carts = cartList,
            SeasonStartDate = _activeFarmObjects.ActiveDataContainer.OpenDateTime,
        };

        var response = await _cloudRestService.Register(register);
        if (response.Success == false)
        {
            _userDialogs.Toast(new ToastConfig(response.Message)
            {
                BackgroundColor = EColors.FailRed,
                MessageTextColor = Color.White,
                Duration = TimeSpan.FromSeconds(10),
            });
        }
        else
        {
            _userDialogs.Toast(new ToastConfig(response.Message)
            {
                BackgroundColor = EColors.ActiveGreen,
                MessageTextColor = Color.White,
                Duration = TimeSpan.FromSeconds(10),
            });
            // Reached only on success; after a failure the page stays open with the entered values
            // so the user can try again.
            await NavigateBackAsync();
        }

        _registrationAllowed = true;
    }

    [RelayCommand]
    private void OnTogglePassword()
    {
        HidePassword = !HidePassword;
    }

    [RelayCommand]
    private async Task Back()
    {
        await NavigateBackAsync();
    }
}
