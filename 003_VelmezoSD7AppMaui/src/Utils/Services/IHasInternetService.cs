using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui.Utils.Services
{
    /// <summary>
    /// Asynchronously reports as a bool whether an internet connection is available.
    /// </summary>
    public interface IHasInternetService
    {
        public Task<bool> CheckForInternetConnection();
    }
}
