/*
 * Polls the controller's current farm info at low priority and republishes it as typed, bindable
 * properties. Each ValueUpdated from the wrapped CurrentControllerFarmInfoParameter makes the
 * handler read its RawReadings and cast each raw part to its farm object type. The handler also
 * joins the parent-truck and truckload id pairs into Guids, stores everything, then raises
 * ActiveFarmUpdated. IsReceivingUpdates tells whether a message arrived within the last 2500 ms.
 */
#nullable enable

using System;
using Common.Tools;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;
using TormeVan.Common;
using RenviRio.Communication;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerFarmInfoParameterContainer : ParameterContainer, ICurrentControllerFarmInfoParameter
    {
        #region Constructor
        /// <summary>
        /// A message 2400 ms old counts as receiving; one 2500 ms or older does not.
        /// </summary>
        private const int RECEIVING_UPDATES_TIMEOUT_MS = 2500;
        
        public event EventHandler? ActiveFarmUpdated;

        public CurrentControllerFarmInfoParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, CurrentControllerFarmInfoParameter currentControllerFarmInfoParameter) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            _currentControllerFarmInfoParameter = currentControllerFarmInfoParameter;
            Parameters.Add(_currentControllerFarmInfoParameter);

            _currentControllerFarmInfoParameter.ValueUpdated += RawValueUpdated;
            // Requests a first read as soon as the container exists.
            RequestUpdate = true;

            ContainerType = ContainerId.ControllerFarmInfo;
        }
        #endregion Constructor

        public bool IsReceivingUpdates()
        {
            // Compared against local DateTime.Now, so the parameter's timestamp must be in local
            // time for the gap to be right.
            return (DateTime.Now - _currentControllerFarmInfoParameter.LastUpdateMessageReceieved).TotalMilliseconds < RECEIVING_UPDATES_TIMEOUT_MS;
        }

        private void RawValueUpdated(object? sender, uint e)
        {
            // Only the wrapped parameter is subscribed, so the sender is cast to it.
            RawActiveFarmInfo activeFarmInfo = ((CurrentControllerFarmInfoParameter) sender!).RawReadings;
            CartGuid = activeFarmInfo!.CartId;
            // The properties are stored in this order, and each setter raises its own
            // PropertyChanged. Until ActiveFarmUpdated fires, listeners can see some properties
            // new and others still old.
            ActiveOffset = (MoistureOffset)activeFarmInfo.Offset;
            ActiveDataContainer = (ControllerActiveDataContainer)activeFarmInfo.ActiveDataContainer;
            ActiveCrop = (Crop)activeFarmInfo.Crop;
            ActiveField = (Field)activeFarmInfo.Field;
            ActiveTruck = (Truck)activeFarmInfo.Truck;
            ActiveBin = (Bin)activeFarmInfo.Bin;
            // Each id arrives as a base id plus an extended part, which IdConverter joins into one
            // Guid.
            ActiveParentTruckId = IdConverter.GetGuidFromIdAndExtended(activeFarmInfo.ParentTruck.Id,
                activeFarmInfo.ParentTruck.IdExtended);
            ActiveParentTruckloadId = IdConverter.GetGuidFromIdAndExtended(activeFarmInfo.ParentTruck.TruckloadId,
                activeFarmInfo.ParentTruck.TruckloadIdExtended);

            // The parent id is copied into the truck only when it differs from the truck's own id;
            // any PropertyChanged for ActiveTruck has already fired by then.
            if (ActiveParentTruckId != ActiveTruck.Id)
                ActiveTruck.ParentId = ActiveParentTruckId;
            
            // Raised once per update, after every property holds the new data.
            ActiveFarmUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike the other properties, CartGuid has a public setter, so callers can overwrite it
        /// until the next update.
        /// </summary>
        public uint CartGuid
        {
            get => _cartGuid;
            set
            {
                // Each setter here returns early on an equal value, so PropertyChanged fires only
                // on a change.
                if (_cartGuid == value)
                    return;

                _cartGuid = value;
                FirePropertyChangedEvent("CartGuid");
            }
        }

        public ControllerActiveDataContainer ActiveDataContainer
        {
            get => _activeActiveDataContainer;
            private set
            {
                if (_activeActiveDataContainer == value)
                    return;
                _activeActiveDataContainer = value;
                FirePropertyChangedEvent("ActiveDataContainer");
            }
        }

        public Crop ActiveCrop
        {
            get => _activeCrop;
            private set
            {
                if (_activeCrop == value)
                    return;
                _activeCrop = value;
                FirePropertyChangedEvent("ActiveCrop");
            }
        }


        public Field ActiveField
        {
            get => _activeField;
            private set
            {
                if (_activeField == value)
                    return;
                _activeField = value;
                FirePropertyChangedEvent("ActiveField");
            }
        }

        public Truck ActiveTruck
        {
            get => _activeTruck;
            private set
            {
                if (_activeTruck == value)
                    return;
                _activeTruck = value;
                FirePropertyChangedEvent("ActiveTruck");
            }
        }

        public Guid ActiveParentTruckId
        {
            get => _activeParentTruckId;
            private set
            {
                if (_activeParentTruckId == value)
                    return;
                _activeParentTruckId = value;
                FirePropertyChangedEvent("ActiveParentTruckId");
            }
        }

        public Guid ActiveParentTruckloadId
        {
            get => _activeParentTruckloadId;
            private set
            {
                if (_activeParentTruckloadId == value)
                    return;
                _activeParentTruckloadId = value;
                FirePropertyChangedEvent("ActiveParentTruckloadId");
            }
        }

        public Bin ActiveBin
        {
            get => _activeBin;
            private set
            {
                if (_activeBin == value)
                    return;
                _activeBin = value;
                FirePropertyChangedEvent("ActiveBin");
            }
        }
        
        public MoistureOffset ActiveOffset
        {
            get => _activeOffset;
            private set
            {
                if (_activeOffset == value)
                    return;
                _activeOffset = value;
                FirePropertyChangedEvent("ActiveOffset");
            }
        }
        
        /// <summary>
        /// Null until the first update arrives, so these getters return null before then.
        /// </summary>
        private ControllerActiveDataContainer? _activeActiveDataContainer;
        private Crop? _activeCrop;
        private Field? _activeField;
        private Truck? _activeTruck;
        private Bin? _activeBin;
        private MoistureOffset? _activeOffset;
        private uint _cartGuid;
        private Guid _activeParentTruckId;
        private Guid _activeParentTruckloadId;

        /// <summary>
        /// Supplies both the raw readings and the time of the last message.
        /// </summary>
        private readonly CurrentControllerFarmInfoParameter _currentControllerFarmInfoParameter;



    }
}
