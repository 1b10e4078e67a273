using System;

namespace Common.Tools
{
    public static class EventsHelper
    {
        /// <summary>
        /// Raises an event given as a plain delegate: each subscriber is called with sender and args.
        /// </summary>
        public static void Fire(Delegate del, object sender, object e)
        {
            if (del == null)
                return;
            foreach (var sink in del.GetInvocationList())
                sink.DynamicInvoke(sender, e);
        }

        /// <summary>
        /// Raises an event of EventHandler&lt;T&gt; (no subscribers, nothing happens).
        /// </summary>
        public static void Fire<T>(this EventHandler<T> handler, object sender, T e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
