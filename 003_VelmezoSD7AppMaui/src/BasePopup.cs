/*
 * A BasePage that Shell presents modally instead of pushing it.
 */
namespace Velmezo.SD7.App.Maui
{
    public class BasePopup : BasePage
    {
        public BasePopup()
        {
            Shell.SetPresentationMode(this, PresentationMode.Modal);
        }
    }
}
