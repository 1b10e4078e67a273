/*
 * Exposes a single settable flag that turns polling on or off.
 */
namespace Velmezo.SD7.App.Maui
{
    public interface ISendingEngine
    {
        bool Polling { get; set; }
    }
}
