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
    }
}
