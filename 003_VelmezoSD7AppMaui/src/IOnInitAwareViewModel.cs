/*
 * Lets a view model receive typed arguments on initialization; the in modifier means a handler for
 * a base type also accepts derived arguments.
 */
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    public interface IOnInitAwareViewModel<in T>
    {
        Task OnInitAsync(T args);
    }
}
