using System;

namespace Common.Tools
{
    /// <summary>
    /// The UI platform as the libraries see it: the UI thread, timers, the platform kind and links.
    /// </summary>
    public interface IFormsDevice
    {
        void StartTimer(TimeSpan interval, Func<bool> callback);
        void FireOnUiThread(Delegate del, object sender, EventArgs e);
        void FireOnUiThreadGeneric(Delegate del, object sender, object e);
        void BeginInvokeOnMainThread(Action action);
        bool IsIOS();
        bool IsAndroid();
        bool IsUWP();
        void OpenUri(Uri uri);
    }
}
