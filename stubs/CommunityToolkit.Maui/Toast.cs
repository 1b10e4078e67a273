// Stand-in for the CommunityToolkit.Maui package (not served here): Toast.Make(...).Show(), kept in
// a list of toasts on screen (Toast.Shown) that a host shows until Android's short toast length has passed.
namespace CommunityToolkit.Maui.Core
{
    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Toast : IToast
    {
        private static readonly List<Toast> OnScreen = [];

        /// <summary>The toasts on screen now, oldest first.</summary>
        public static IReadOnlyList<Toast> Shown
        {
            get { lock (OnScreen) return OnScreen.ToArray(); }
        }

        public string Text { get; private init; }

        public static IToast Make(string message) => new Toast { Text = message };

        public Task Show(CancellationToken token = default)
        {
            lock (OnScreen) OnScreen.Add(this);
            Task.Delay(2000).ContinueWith(_ => { lock (OnScreen) OnScreen.Remove(this); });
            return Task.CompletedTask;
        }
    }
}
