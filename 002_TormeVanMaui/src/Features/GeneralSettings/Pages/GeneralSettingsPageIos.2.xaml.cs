using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageIos : BasePage
{
    #region Properties
    #endregion

    #region Constructors
    #endregion

    #region Methods
    #endregion

    #region Event Handlers
    #endregion
}
