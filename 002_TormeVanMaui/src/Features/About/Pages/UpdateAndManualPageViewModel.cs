/*
 * Offers three commands that open pages in the system browser: an Android sideload download and
 * the manual, both under the configured cloud API base address, and a platform-specific app store
 * listing. Each command switches to the main thread before launching the browser.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Cloud.Models;
using Microsoft.Extensions.Options;

namespace TormeVan.Maui.Features.About.Pages;

public partial class UpdateAndManualPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Options are read when each command runs, and ApiBase is prefixed to the download and manual
    /// paths.
    /// </summary>
    readonly IOptions<CloudSettings> _cloudSettings;

    public UpdateAndManualPageViewModel(BasePageService basePageService, IOptions<CloudSettings> cloudSettings) : base(basePageService)
    {
        _cloudSettings = cloudSettings;
    }

    /// <summary>
    /// The toolkit generates a bindable GetLatestCommand property from this method.
    /// </summary>
    [RelayCommand]
    private async Task GetLatest()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // On any platform other than Android, this command opens nothing.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await Browser.OpenAsync($"{_cloudSettings.Value.ApiBase}/latest-android-app-sideload", BrowserLaunchMode.SystemPreferred);
            }
        });
    }

    [RelayCommand]
    private Task GetLatestStoreVersion()
    {
        // The returned task completes at once, without waiting for the browser launch queued here.
        // Platforms other than Android and iOS open nothing.
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await Browser.OpenAsync("https://play.google.com/store/apps/details?id=YOUR_PLAY_STORE_APP_ID", BrowserLaunchMode.SystemPreferred);
            }
            else if(DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await Browser.OpenAsync("https://apps.apple.com/ca/app/syvofen-connect/idYOUR_APP_STORE_ID", BrowserLaunchMode.SystemPreferred);
            }
        });
        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task GetManual()
    {
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Unlike the download commands, this runs the same way on every platform.
            await Browser.OpenAsync($"{_cloudSettings.Value.ApiBase}/latest-manual", BrowserLaunchMode.SystemPreferred);
        });
        return Task.CompletedTask;
    }
}
