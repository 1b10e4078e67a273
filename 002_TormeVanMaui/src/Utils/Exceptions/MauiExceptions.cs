#if ANDROID
using Android.Runtime;
#endif

namespace TormeVan.Maui.Utils.Exceptions
{
    /// <summary>
    /// Forwards managed and Android unhandled exceptions to one event, so crash reporting can
    /// subscribe in a single place.
    /// </summary>
    public static class MauiExceptions
    {
        public static event UnhandledExceptionEventHandler UnhandledException;

        static MauiExceptions()
        {
            AppDomain.CurrentDomain.UnhandledException
                += (s, e) => UnhandledException?.Invoke(s, e);
            // Android exceptions raised with a null sender are not forwarded. Forwarded ones are
            // always reported as terminating.
#if ANDROID
            AndroidEnvironment.UnhandledExceptionRaiser
                += (s, e) =>
                {
                    if (s != null)
                    {
                        UnhandledException?.Invoke(s, new UnhandledExceptionEventArgs(e.Exception, true));
                    }
                };
#endif
        }
    }
}
