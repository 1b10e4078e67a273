// Stand-in for the CommunityToolkit.Maui package (not served here): Toast.Make(...).Show(), kept in
// a list of toasts on screen (Toast.Shown) that a host shows until each one's duration has passed.
namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        Task Show(CancellationToken token = default);
        Task Dismiss(CancellationToken token = default);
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

        /// <summary>Raised after a toast appears or leaves.</summary>
        public static event EventHandler ShownChanged;

        public string Text { get; private init; }
        public ToastDuration Duration { get; private init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short)
            => new Toast { Text = message, Duration = duration };

        public Task Show(CancellationToken token = default)
        {
            lock (OnScreen) OnScreen.Add(this);
            ShownChanged?.Invoke(null, EventArgs.Empty);
            // Android's short and long toast lengths.
            Task.Delay(Duration == ToastDuration.Short ? 2000 : 3500).ContinueWith(_ => Dismiss());
            return Task.CompletedTask;
        }

        public Task Dismiss(CancellationToken token = default)
        {
            bool removed;
            lock (OnScreen) removed = OnScreen.Remove(this);
            if (removed)
                ShownChanged?.Invoke(null, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
