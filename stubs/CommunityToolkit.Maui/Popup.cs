// Stand-in for the CommunityToolkit.Maui package (not served here): Popup, shown as a modal
// PopupPage through the page's navigation (so a host shows it like any page), ShowPopupAsync, and
// CloseAsync handing the result back to the awaiting caller.
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        private TaskCompletionSource<object> _result;
        private INavigation _navigation;

        internal async Task<object> Open(INavigation navigation)
        {
            var result = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (Interlocked.CompareExchange(ref _result, result, null) != null)
                throw new InvalidOperationException("The popup is already open.");
            _navigation = navigation;
            await navigation.PushModalAsync(new PopupPage(this), false);
            return await result.Task;
        }

        /// <summary>Takes the popup off the screen; ShowPopupAsync then returns <paramref name="result"/>.</summary>
        public async Task CloseAsync(object result = null, CancellationToken token = default)
        {
            var done = Interlocked.Exchange(ref _result, null);
            if (done == null)
                return;
            if (_navigation.ModalStack.LastOrDefault() is PopupPage page && page.Popup == this)
                await _navigation.PopModalAsync(false);
            done.SetResult(result);
        }
    }
}

namespace CommunityToolkit.Maui.Core.Views
{
    /// <summary>The modal page a popup is shown on.</summary>
    public class PopupPage : ContentPage
    {
        public PopupPage(Popup popup)
        {
            Popup = popup;
            Content = popup;
        }

        public Popup Popup { get; }

        /// <summary>Back dismisses the popup with no result, as on a phone.</summary>
        protected override bool OnBackButtonPressed()
        {
            _ = Popup.CloseAsync();
            return true;
        }
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class PopupExtensions
    {
        /// <summary>Shows the popup over <paramref name="page"/> and waits until it is closed; gives its result.</summary>
        public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.Open(page.Navigation);
    }
}

namespace CommunityToolkit.Maui.Services
{
    public class PopupService
    {
        /// <summary>Shows the popup over the page on screen (the shell's current page, else the window's page).</summary>
        public Task<object> ShowPopupAsync(Popup popup)
            => (Shell.Current?.CurrentPage ?? Application.Current!.Windows[0].Page!).ShowPopupAsync(popup);
    }
}
