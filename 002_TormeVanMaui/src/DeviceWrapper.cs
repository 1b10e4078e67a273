/*
 * Implements IFormsDevice on MAUI by posting timers, event firing and plain actions to the main
 * thread, and by answering platform checks from DeviceInfo. Each posting method queues its work
 * with MainThread.BeginInvokeOnMainThread and returns at once, so callers never wait for that work
 * to run.
 */
using Common.Tools;
using System;

namespace TormeVan.Maui;

public class DeviceWrapper : IFormsDevice
{
    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        // The timer is started on the main thread so a dispatcher is found. Returning false from
        // callback stops the timer.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Dispatcher.GetForCurrentThread()?.StartTimer(interval, callback);
        });
    }

    /// <summary>
    /// Both Fire methods queue EventsHelper.Fire with the same delegate and sender; the generic one
    /// accepts event arguments of any type rather than EventArgs.
    /// </summary>
    public void FireOnUiThread(Delegate del, object sender, EventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            EventsHelper.Fire(del, sender, e);
        });
    }

    public void FireOnUiThreadGeneric(Delegate del, object sender, object e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            EventsHelper.Fire(del, sender, e);
        });
    }

    public void BeginInvokeOnMainThread(Action action)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            action.Invoke();
        });
    }

    public bool IsIOS() => DeviceInfo.Current.Platform == DevicePlatform.iOS;
    public bool IsAndroid() => DeviceInfo.Current.Platform == DevicePlatform.Android;
    /// <summary>
    /// IsUWP reports true on the WinUI platform.
    /// </summary>
    public bool IsUWP() => DeviceInfo.Current.Platform == DevicePlatform.WinUI;

    public async void OpenUri(Uri uri)
    {
        await Launcher.OpenAsync(uri);
    }
}
