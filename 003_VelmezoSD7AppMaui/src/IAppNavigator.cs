using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// Navigation and sharing service used by the view models.
    /// </summary>
    public interface IAppNavigator
    {
        /// <summary>
        /// Returns whether the URL could be opened.
        /// </summary>
        Task<bool> OpenUrlAsync(string url);
        /// <summary>
        /// Switches to specified main page and navigates to specified absolute target url
        /// </summary>
        Task NavigateAsync(string target, bool animated = false, object args = null);

        /// <summary>
        /// The data argument is passed back to the previous page's view model.
        /// </summary>
        Task GoBackAsync(bool animated = false, object data = null);
        Task ShareAsync(string text, string title = null);
    }
}
