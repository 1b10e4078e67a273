/*
 * Wraps MAUI Shell navigation, the URL launcher and the share sheet behind IAppNavigator. Going
 * back also goes through NavigateAsync, which packs the source route, target, animation flag and
 * any payload into the query dictionary that Shell hands to the destination.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velmezo.SD7.App.Maui
{
    [ExcludeFromCodeCoverage]
    public class AppNavigator : IAppNavigator
    {
        private readonly IServiceProvider serviceProvider;

        public AppNavigator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public Task GoBackAsync(bool animated = false, object? data = null)
        {
            // ".." is Shell's relative route to the previous page, and NavigateAsync marks it with
            // __GOBACK__.
            return NavigateAsync("..", animated, data);
        }

        public Task NavigateAsync(string target, bool animated = false, object? args = null)
        {

            // Shell passes this dictionary to the destination's ApplyQueryAttributes, where the
            // navigation-aware view models read it.
            var navArgs = new Dictionary<string, object>()
            {
                { "source", Shell.Current.CurrentState.Location.OriginalString },
                { "target", target },
                { "animated", animated },
            };

            if (args != null)
            {
                navArgs.Add("__DATA__", args);
            }

            if (target==".."){
                navArgs.Add("__GOBACK__", true);
            }



            // GoToAsync runs on the main thread, and the continuation completes the returned task
            // when navigation ends, whatever its outcome.
            return MainThread.InvokeOnMainThreadAsync(()=>{
                return Shell.Current.GoToAsync(target, animated, navArgs)
                    .ContinueWith(x =>
                    {
                        return;
                    });

            });

            

        }

        public Task<bool> OpenUrlAsync(string url)
        {
            return Launcher.OpenAsync(url);
        }

        public Task ShareAsync(string text, string title = null)
        {
                var request = new ShareTextRequest(text, title);
                return Share.Default.RequestAsync(request);
        }
    }
}
