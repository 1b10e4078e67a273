/*
 * Lets the user change three Wi-Fi settings on a parameter object through modal dialogs: the SSID,
 * the password and the channel. Each command runs its whole dialog sequence on the main thread,
 * stops silently when a prompt is cancelled, and shows an alert instead of writing when input
 * fails its range check. SSID and channel changes ask for confirmation, showing the current and
 * new value, before they are written; the password instead has to be typed twice and match. Only
 * the final accepted step assigns to the parameter object, so a rejected or cancelled flow leaves
 * its values untouched.
 */
using Acr.UserDialogs;

using CommunityToolkit.Mvvm.Input;

using TormeVan.Common;
using TormeVan.Parameters.WifiSettings;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class WifiSetupPageViewModel : BasePageViewModel
{
    private readonly IUserDialogs _dialogs;
    private readonly IWifiParameter _wifi;
    /// <summary>
    /// Inclusive length bounds for the SSID and password; they are also passed into the placeholder
    /// and error message formats, so the text shown matches the check.
    /// </summary>
    private const int SsidMinLength = 1;
    private const int SsidMaxLength = 31;
    private const int PasswordMinLength = 8;
    private const int PasswordMaxLength = 63;
    
    public WifiSetupPageViewModel(IUserDialogs dialogs, IWifiParameter wifi, BasePageService basePageService) : base(basePageService)
    {
        _dialogs = dialogs;
        _wifi = wifi;
    }

    [RelayCommand]private Task SetSsid()
    {
        // The whole prompt, validate and confirm sequence runs on the main thread, and the
        // returned task completes only after it finishes.
        return MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = ResourceStrings.WifiEnterSSID,
                Placeholder = string.Format(ResourceStrings.WifiEnterSSIDPlaceholder, SsidMinLength, SsidMaxLength),
                CancelText = ResourceStrings.Cancel,
                OkText = ResourceStrings.WifiSet,
                InputType = InputType.Name
            });

            // Matches both a null result and one where the user cancelled, ending the flow without
            // changes.
            if (result is not { Ok: true })
            {
                return;
            }
            
            var ssid = result.Text;

            // Inclusive range: a 31-character SSID passes, while an empty or 32-character one is
            // rejected.
            if (ssid.Length is < SsidMinLength or > SsidMaxLength)
            {
                await _dialogs.AlertAsync(new AlertConfig
                {
                    Title = ResourceStrings.WifiSSIDInvalid,
                    Message = string.Format(ResourceStrings.WifiSSIDInvalidMessage, SsidMinLength, SsidMaxLength)
                });
            }
            else
            {
                // The confirmation text is formatted with the current value first and the new
                // value second.
                if(await _dialogs.ConfirmAsync(string.Format(ResourceStrings.WifiSSIDWarning, _wifi.SSID, ssid)))
                {
                    _wifi.SSID = ssid;
                }
            }
        });
    }

    [RelayCommand]private Task SetPassword()
    {
        return MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = ResourceStrings.WifiEnterPassword,
                Placeholder = string.Format(ResourceStrings.WifiEnterPasswordPlaceholder, PasswordMinLength,
                    PasswordMaxLength),
                CancelText = ResourceStrings.Cancel,
                OkText = ResourceStrings.WifiSet,
                InputType = InputType.Name
            });

            if (result is not { Ok: true })
            {
                return;
            }

            var passwordText = result.Text;

            if (passwordText.Length < PasswordMinLength || passwordText.Length > PasswordMaxLength)
            {
                await _dialogs.AlertAsync(new AlertConfig
                {
                    Title = ResourceStrings.WifiPasswordInvalid,
                    Message = string.Format(ResourceStrings.WifiPasswordInvalidMessage, PasswordMinLength, PasswordMaxLength)
                });

                return;
            }

            // A second prompt re-enters the password; cancelling here discards the first entry
            // too.
            result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = ResourceStrings.WifiPasswordConfirm,
                Placeholder = string.Format(ResourceStrings.WifiEnterPasswordPlaceholder, PasswordMinLength, PasswordMaxLength),
                CancelText = ResourceStrings.Cancel,
                OkText = ResourceStrings.Confirm,
                InputType = InputType.Name
            });

            if (result is not { Ok: true })
            {
                return;
            }

            var confirmText = result.Text;

            // Exact ordinal comparison, so any difference in case or whitespace rejects the entry
            // and nothing is stored.
            if (passwordText != confirmText)
            {
                await _dialogs.AlertAsync(new AlertConfig
                {
                    Title = ResourceStrings.WifiPasswordMustMatchTitle,
                    Message = ResourceStrings.WifiPasswordMustMatchMessage
                });
            }
            else
            {
                _wifi.Password = passwordText;
                await _dialogs.AlertAsync(new AlertConfig
                {
                    Title = ResourceStrings.WifiPasswordSetTitle,
                    Message = ResourceStrings.WifiPasswordSetMessage
                });
            }
        });
    }

    [RelayCommand]private Task SetChannel()
    {
        return MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var result = await _dialogs.PromptAsync(new PromptConfig
            {
                Title = string.Format(ResourceStrings.WifiChangeChannelText, _wifi.Channel),
                Placeholder = ResourceStrings.WifiChangeChannelTextPlaceHolder,
                CancelText = ResourceStrings.Cancel,
                OkText = ResourceStrings.WifiSet,
                InputType = InputType.Number
            });

            if (result is not { Ok: true })
            {
                return;
            }

            // The parse result is ignored: non-numeric or out-of-range input leaves channel at 0,
            // which the range check below then rejects, e.g. "abc" gives 0 and shows the
            // validation alert.
            ushort.TryParse(result.Value, out var channel);

            // Accepts channels 1 through 11 inclusive.
            if (channel is > 11 or < 1)
            {
                await _dialogs.AlertAsync(new AlertConfig
                {
                    Title = ResourceStrings.WifiChangeChannelValidationErrorLabel,
                    Message = ResourceStrings.WifiChangeChannelValidationError
                });
                return;
            }

            if(await _dialogs.ConfirmAsync(string.Format(ResourceStrings.WifiChangeChannelWarning, _wifi.Channel, channel)))
            {
                _wifi.Channel = channel;
            }   
        });
    }

}
