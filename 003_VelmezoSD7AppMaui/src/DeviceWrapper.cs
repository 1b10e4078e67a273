/*
 * Adapts the MAUI timer, main-thread dispatch, platform detection and URI launching to the
 * IFormsDevice interface. Event delegates are queued to the UI thread and fired there through
 * EventsHelper, so these methods return before any handler runs.
 */
using System;
using Common.Tools;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Velmezo.SD7.App.Maui
{
    public class DeviceWrapper : IFormsDevice
    {
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // The timer keeps repeating while the callback returns true.
            Microsoft.Maui.Controls.Device.StartTimer(interval, callback);
        }

        public void FireOnUiThread(Delegate del, object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() => { EventsHelper.Fire(del, sender, e); });
        }

        public void FireOnUiThreadGeneric(Delegate del, object sender, object e)
        {
            MainThread.BeginInvokeOnMainThread(() => { EventsHelper.Fire(del, sender, e); });
        }
        public void BeginInvokeOnMainThread(Action action)
        {
            MainThread.BeginInvokeOnMainThread(() => { action(); });
        }

        public bool IsIOS()
        {
            return DeviceInfo.Platform == DevicePlatform.iOS;
        }

        public bool IsAndroid()
        {
            return DeviceInfo.Platform == DevicePlatform.Android;
        }

        public bool IsUWP()
        {
            // Windows under MAUI reports WinUI, which this check treats as UWP.
            return DeviceInfo.Platform == DevicePlatform.WinUI;
        }

        /// <summary>
        /// async void, so callers cannot await the launch or catch its failure.
        /// </summary>
        public async void OpenUri(Uri uri)
        {
            await Launcher.OpenAsync(uri);
        }
    }
}
