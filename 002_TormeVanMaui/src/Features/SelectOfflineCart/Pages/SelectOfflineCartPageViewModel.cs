/*
 * Shows the saved carts and lets the user switch to one while offline. The constructor builds
 * CartList once from the saved properties, wrapping each key/value pair in a model object. Opening
 * a cart changes the active cart and then navigates home, but only when the device connection
 * reports no connection. When connected, an alert shows the offline-feature message instead.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.SelectOfflineCart.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.CartIds;
using RenviRio.Communication;

namespace TormeVan.Maui.Features.SelectOfflineCart.Pages;
public partial class SelectOfflineCartPageViewModel : BasePageViewModel {
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly IDeviceConnection _deviceConnection;
    private ICartIds _cartIds;
    public List<CartInfoDictionaryObjectModel> CartList { get; set; }

    private IUserDialogs _userDialogs;
    public SelectOfflineCartPageViewModel(
        ICartIds cartIds, 
        IUserDialogs userDialogs,
        IDeviceConnection deviceConnection,
        BasePageService basePageService,
        IVelmezoSavedProperties velmezoSavedProperties) : base(basePageService) {
        _velmezoSavedProperties = velmezoSavedProperties;
        _deviceConnection = deviceConnection;
        CartList = new List<CartInfoDictionaryObjectModel>();
        foreach (var item in _velmezoSavedProperties.CartIds) {
            CartList.Add(new CartInfoDictionaryObjectModel(item.Key, item.Value));
        }
        _cartIds = cartIds;
        _userDialogs = userDialogs;
    }

    [RelayCommand]
    private async Task OpenCart(CartInfoDictionaryObjectModel cartSelected) {
        // A false ConnectionStatus is treated as offline. ChangeCart is awaited so the switch
        // finishes before NavigateHome runs.
        if (!_deviceConnection.ConnectionStatus) {
            await _cartIds.ChangeCart(cartSelected.Key);
            await NavigateHome();
        }
        else _userDialogs.Alert(ResourceStrings.OfflineFeatureMessage, ResourceStrings.OfflineFeature);
    }
}
