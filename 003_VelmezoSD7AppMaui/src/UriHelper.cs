using System.Collections.Generic;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// Reads the query parameters that AppNavigator adds to a navigation.
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// True for a navigation that AppNavigator.GoBackAsync started (it carries __GOBACK__).
        /// </summary>
        public static bool IsGoingBack(IDictionary<string, object> query) =>
            query.TryGetValue("__GOBACK__", out var back) && back is true;

        /// <summary>
        /// The payload under __DATA__, or default when there is none or it is another type.
        /// </summary>
        public static T GetData<T>(IDictionary<string, object> query) =>
            query.TryGetValue("__DATA__", out var data) && data is T value ? value : default;
    }
}
