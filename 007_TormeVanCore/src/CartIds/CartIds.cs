using System;
using System.ComponentModel;
using System.Threading.Tasks;
using TormeVan.Common.SavedProperties;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using RenviRio.Communication;
using RenviRio.Reprogramming;

namespace TormeVan.Core.CartIds;

public class CartIds : ICartIds, INotifyPropertyChanged
{
	private readonly ICartParameter _cartParameter;
	private readonly IWifiInfo _wifiInfo;
	private IVelmezoSavedProperties _velmezoSavedProperties;
	private IDeviceConnection _deviceConnection;
	private ICurrentControllerFarmInfoParameter _currentControllerFarmInfoParameter;
	
	private CartInformation _cartIdentification;
	
	
	public CartIds(
		ICartParameter cartParameter, 
		IWifiInfo wifiInfo, 
		IVelmezoSavedProperties velmezoSavedProperties, 
		IDeviceConnection deviceConnection,
		ICurrentControllerFarmInfoParameter currentControllerFarmInfoParameter)
	{
		_cartParameter = cartParameter;
		_wifiInfo = wifiInfo;
		_velmezoSavedProperties = velmezoSavedProperties;
		_deviceConnection = deviceConnection;
		_currentControllerFarmInfoParameter = currentControllerFarmInfoParameter;
	}
	
	#region PropertyChanged

	public event PropertyChangedEventHandler PropertyChanged;
	protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) =>
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

	#endregion

	public event EventHandler<EventArgs> UpdateCart;
	
	public async Task ChangeCart(long selectedCart)
	{
		// UpdateCart is raised only after the new guid has been set, back on the caller's context.
		await Task.Run(() => { SetCartGuid(selectedCart); });
		
		UpdateCart?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// This function saves the Cart Guid, Cart Serial Number, Falcon Serial Number, Cart Name and Wi-Fi SSID
	/// to the entry of the selected Cart Guid.
	/// </summary>
	public async Task SaveCartIds() { await Task.Run(SaveCartIdentification); }

	public void SaveCartIdentification()
	{
		// Nothing is saved while no device is connected, nor before the connected controller's farm info has shown
		// it to be the selected cart (a new cart's Wi-Fi name and serial arrive before its cart id is selected).
		if (_deviceConnection.ConnectionStatus && _currentControllerFarmInfoParameter.IsReceivingUpdates()
		    && _currentControllerFarmInfoParameter.CartGuid == _velmezoSavedProperties.SelectedCartGuid)
		{
			var cartIds = _velmezoSavedProperties.CartIds;
			
			// Only a new entry gets "Never Synced" and DateTime.MinValue; an existing entry keeps
			// its cloud sync fields.
			if (!cartIds.ContainsKey(_velmezoSavedProperties.SelectedCartGuid))
			{
				_cartIdentification = new CartInformation
				{
					CartGuid = _velmezoSavedProperties.SelectedCartGuid,
					CartSerialNumber = _cartParameter.CartSerialNumber,
					FalconSerialNumber = _deviceConnection.DeviceInformation?.SerialNumber,
					CartName = !string.IsNullOrEmpty(_cartParameter.CartName)
						? _cartParameter.CartName
						: _cartParameter.CartSerialNumber,
					SSID = _wifiInfo?.ConnectedSSID?.Trim('"') ?? string.Empty,
					LastConnection = DateTime.Now,
					LastCloudSyncStatus = "Never Synced",
					LastCloudSyncDateTime = DateTime.MinValue,
				};
				
				cartIds.Add(_velmezoSavedProperties.SelectedCartGuid, _cartIdentification);
				// Assigned back so the property setter runs after the dictionary has changed.
				_velmezoSavedProperties.CartIds = cartIds;
			}
			else
			{
				CartIdentification = _velmezoSavedProperties.CartIds[_velmezoSavedProperties.SelectedCartGuid];
				
				CartIdentification.CartGuid = _velmezoSavedProperties.SelectedCartGuid;
				CartIdentification.CartSerialNumber = _cartParameter.CartSerialNumber;
				// A null or empty cart name falls back to the serial number.
				CartIdentification.CartName = !string.IsNullOrEmpty(_cartParameter.CartName)
					? _cartParameter.CartName
					: _cartParameter.CartSerialNumber;
				CartIdentification.FalconSerialNumber = _deviceConnection.DeviceInformation?.SerialNumber;
				// Quotes are trimmed from both ends, so "\"Cart5\"" becomes "Cart5"; a null Wi-Fi
				// info or SSID gives an empty string.
				CartIdentification.SSID = _wifiInfo?.ConnectedSSID?.Trim('"') ?? string.Empty;
				CartIdentification.LastConnection = DateTime.Now;

				cartIds[_velmezoSavedProperties.SelectedCartGuid] = CartIdentification;

				_velmezoSavedProperties.CartIds = cartIds;
			}
		}
	}

	public void SetCartGuid(long selectedCart)
	{
		// The guid is stored as 32 bits, so in the default unchecked context a value above
		// uint.MaxValue keeps only its low 32 bits.
		_currentControllerFarmInfoParameter.CartGuid = (uint)selectedCart;
	}
	
	///<summary>
	/// This field contains the information for the cart that is currently being connected to or connected.
	///</summary>
	public CartInformation CartIdentification
	{
		get => _cartIdentification;
		set => _cartIdentification = value;
	}
}
