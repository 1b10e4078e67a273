#if ANDROID
using Android.Icu.Text;
using AndroidX.Lifecycle;
#endif
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui.Features.About.Pages
{
    public partial class UpdateAndManualPageViewModel : NavigationAwareBaseViewModel
    {
        /// <summary>
        /// Takes only the navigator, which is handed straight to the base view model; this page
        /// keeps no state of its own.
        /// </summary>
        public UpdateAndManualPageViewModel(
            IAppNavigator appNavigator
            ) : base(appNavigator)
        {
            //Do nothing.
        }

        #region Commands
        /// <summary>
        /// Command to initiate check for latest firmware.
        /// </summary>
        [RelayCommand]
        private async Task GetLatest()
        {
            //switch to UI thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // The firmware page opens only on Android; on any other platform the command
                // completes without doing anything.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // SystemPreferred asks for an in-app browser view where the platform offers
                    // one, instead of switching to an external browser app.
                    await Browser.OpenAsync("https://vendor.example/firmware/", BrowserLaunchMode.SystemPreferred);
                }
            });
        }

        /// <summary>
        /// Command to open the store page for this app.
        /// </summary>
        [RelayCommand]
        private Task GetLatestStoreVersion()
        {
            //switch to UI thread.
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Only Android has a store listing here, so other platforms open nothing.
                if(DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.example.app");
                }
            });
            // Returns before the browser call finishes, so the command never reports a busy state
            // and a failure to open the page does not reach the caller.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Command to get manual.
        /// </summary>
        [RelayCommand]
        private Task GetManual()
        {
            //switch to UI thread.
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Unlike the other two commands, this one opens the manual on every platform.
                await Browser.OpenAsync("https://manual.vendor.example/latest-sd7-user-manual");
            });
            // The main-thread task is not awaited, so the command completes at once.
            return Task.CompletedTask;
        }
        #endregion //Commands
    }
}
