/*
 * Lets a view model receive query values when navigation returns to it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    public interface IOnBackAwareViewModel
    {
        Task OnBackAsync(IDictionary<string, object> query);
    }
}
