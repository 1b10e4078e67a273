/*
 * Turns each always-polled Merlin weight reading into scaled, change-notifying properties. The
 * container registers its single MerlinWeightParameter, and every ValueUpdated from it makes the
 * handler copy each field of RawReadings into a property. Weights are multiplied by 0.001 and load
 * balance by 0.1, while the online flags, states, errors and unload time are copied without
 * scaling. Each setter stores the value and raises PropertyChanged only when it differs, so a
 * reading notifies only for the fields that changed. Refresh raises PropertyChanged for every
 * property regardless of change.
 */
using System;
using Common.Tools;
using TormeVan.Common.Extensions;
using TormeVan.Parameters.Common;
using TormeVan.Common.Enums;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Merlin
{
    public class MerlinWeightParameterContainer : ParameterContainer, IMerlinWeightParameter
    {
        private readonly MerlinWeightParameter _weightResultParameter;
        private double _cartWeight;
        private double _axleWeight;
        private double _filteredCartWeight;
        /// <summary>
        /// Raw weight counts are multiplied by this value. For example, a raw value of 12345
        /// becomes 12.345.
        /// </summary>
        private const double WEIGHT_SCALE = 0.001;
        /// <summary>
        /// Raw load balance is multiplied by this value. For example, a raw value of 523 becomes
        /// 52.3.
        /// </summary>
        private const double BALANCE_SCALE = 0.1;
        /// <summary>
        /// Both online flags start true, so they report online until the first reading says
        /// otherwise.
        /// </summary>
        private bool _merlin1Online = true;
        private bool _merlin2Online = true;
        private double _loadcell1Weight;
        private double _loadcell2Weight;
        private double _loadcell3Weight;
        private double _loadcell4Weight;
        private double _loadcell5Weight;
        private double _loadBalance;
        private OverloadedState _overloadedState;
        private double _lastUnloadWeight;
        private uint _lastUnloadTime;
        private double _emaWeight;
        private LoadcellError _loadcell1Error;
        private LoadcellError _loadcell2Error;
        private LoadcellError _loadcell3Error;
        private LoadcellError _loadcell4Error;
        private LoadcellError _loadcell5Error;

        public MerlinWeightParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, MerlinWeightParameter weightResultParameter) :
            base(device, deviceConnection, PollingPriority.Always)
        {
            _weightResultParameter = weightResultParameter;
            Parameters.Add(_weightResultParameter);
            _weightResultParameter.ValueUpdated += _weightResultParameter_ValueUpdated;
            RequestUpdate = true;
            ContainerType = Common.ContainerId.MerlinWeight;
        }

        /// <summary>
        /// Senders that are not a MerlinWeightParameter are ignored. Properties are assigned one by
        /// one, and each raises its own event at once. A listener reacting to CartWeight can
        /// therefore still see the old values of properties assigned after it.
        /// </summary>
        private void _weightResultParameter_ValueUpdated(object sender, uint e)
        {
            if (sender is MerlinWeightParameter mp)
            {
                var readings = mp.RawReadings;
                // The scaled result is a double whatever the raw field type. The same raw value
                // always gives the same double, so an unchanged field raises no event.
                CartWeight = WEIGHT_SCALE * readings.TotalCartWeight;
                AxleWeight = WEIGHT_SCALE * readings.TotalAxleWeight;
                FilteredCartWeight = WEIGHT_SCALE * readings.TotalFilteredCartWeight;
                Loadcell1Weight = WEIGHT_SCALE * readings.Loadcell1Weight;
                Loadcell2Weight = WEIGHT_SCALE * readings.Loadcell2Weight;
                Loadcell3Weight = WEIGHT_SCALE * readings.Loadcell3Weight;
                Loadcell4Weight = WEIGHT_SCALE * readings.Loadcell4Weight;
                Loadcell5Weight = WEIGHT_SCALE * readings.Loadcell5Weight;
                // Convert.ToBoolean maps any nonzero raw value to true and zero to false.
                Merlin1Online = Convert.ToBoolean(readings.Merlin1Online);
                Merlin2Online = Convert.ToBoolean(readings.Merlin2Online);
                LoadBalance = BALANCE_SCALE * readings.LoadBalance;
                // The enum states and the loadcell errors below are copied as they are, with no
                // conversion.
                OverloadedState = readings.OverloadedState;
                LastUnloadWeight = WEIGHT_SCALE * readings.LastUnloadWeight;
                LastUnloadTime = readings.LastUnloadTime;
                EmaWeight = WEIGHT_SCALE * readings.TotalEmaWeight;
                Loadcell1Error = readings.Loadcell1Error;
                Loadcell2Error = readings.Loadcell2Error;
                Loadcell3Error = readings.Loadcell3Error;
                Loadcell4Error = readings.Loadcell4Error;
                Loadcell5Error = readings.Loadcell5Error;
            }
        }

        /// <summary>
        /// Raises change events for every property even if nothing changed. This lets a newly bound
        /// listener pick up the current values without waiting for a new reading. The names here
        /// are literal strings and must match the property names by hand.
        /// </summary>
        public void Refresh()
        {
            FirePropertyChangedEvent("CartWeight");
            FirePropertyChangedEvent("AxleWeight");
            FirePropertyChangedEvent("FilteredCartWeight");
            FirePropertyChangedEvent("Loadcell1Weight");
            FirePropertyChangedEvent("Loadcell2Weight");
            FirePropertyChangedEvent("Loadcell3Weight");
            FirePropertyChangedEvent("Loadcell4Weight");
            FirePropertyChangedEvent("Loadcell5Weight");
            FirePropertyChangedEvent("LoadBalance");
            FirePropertyChangedEvent("OverloadedState");
            FirePropertyChangedEvent("Merlin2Online");
            FirePropertyChangedEvent("Merlin1Online");
            FirePropertyChangedEvent("LastUnloadWeight");
            // LastUnloadTime is copied unscaled from each reading.
            FirePropertyChangedEvent("LastUnloadTime");
            FirePropertyChangedEvent("EmaWeight");
            FirePropertyChangedEvent("Loadcell1Error");
            FirePropertyChangedEvent("Loadcell2Error");
            FirePropertyChangedEvent("Loadcell3Error");
            FirePropertyChangedEvent("Loadcell4Error");
            FirePropertyChangedEvent("Loadcell5Error");

        }
        /// <summary>
        /// Every setter in this class is private and is written only by the reading handler. Each
        /// one compares with exact double equality before notifying.
        /// </summary>
        public double CartWeight
        {
            get => _cartWeight;

            private set
            {
                if (_cartWeight == value)
                {
                    return;
                }
                _cartWeight = value;
                FirePropertyChangedEvent("CartWeight");
            }
        }

        public double AxleWeight
        {
            get => _axleWeight;

            private set
            {
                if (_axleWeight == value)
                {
                    return;
                }
                _axleWeight = value;
                FirePropertyChangedEvent("AxleWeight");
            }
        }

        public double FilteredCartWeight
        {
            get => _filteredCartWeight;

            private set
            {
                if (_filteredCartWeight == value)
                {
                    return;
                }
                _filteredCartWeight = value;
                FirePropertyChangedEvent("FilteredCartWeight");
            }
        }
        
        /// <summary>
        /// Per-loadcell weights use the same 0.001 scale as the totals. The five properties differ
        /// only in which field they store.
        /// </summary>
        public double Loadcell1Weight
        {
            get => _loadcell1Weight;
            private set
            {
                if (_loadcell1Weight == value)
                    return;

                _loadcell1Weight = value;
                FirePropertyChangedEvent("Loadcell1Weight");
            }
        }

        public double Loadcell2Weight
        {
            get => _loadcell2Weight;
            private set
            {
                if (_loadcell2Weight == value)
                    return;
                _loadcell2Weight = value;
                FirePropertyChangedEvent("Loadcell2Weight");
            }
        }

        public double Loadcell3Weight
        {
            get => _loadcell3Weight;
            private set
            {
                if (_loadcell3Weight == value)
                    return;
                _loadcell3Weight = value;
                FirePropertyChangedEvent("Loadcell3Weight");
            }
        }

        public double Loadcell4Weight
        {
            get => _loadcell4Weight;
            private set
            {
                if (_loadcell4Weight == value)
                    return;
                _loadcell4Weight = value;
                FirePropertyChangedEvent("Loadcell4Weight");
            }
        }

        public double Loadcell5Weight
        {
            get => _loadcell5Weight;
            private set
            {
                if (_loadcell5Weight == value) return;
                _loadcell5Weight = value;
                FirePropertyChangedEvent("Loadcell5Weight");
            }
        }

        /// <summary>
        /// Stays true until a reading reports zero for this unit.
        /// </summary>
        public bool Merlin1Online
        {
            get => _merlin1Online;
            private set
            {
                if (_merlin1Online == value) return;
                _merlin1Online = value;
                FirePropertyChangedEvent("Merlin1Online");
            }
        }

        public bool Merlin2Online
        {
            get => _merlin2Online;
            private set
            {
                if (_merlin2Online == value) return;
                _merlin2Online = value;
                FirePropertyChangedEvent("Merlin2Online");
            }
        }

        /// <summary>
        /// Holds the raw balance times 0.1, not times 0.001 like the weights.
        /// </summary>
        public double LoadBalance
        {
            get => _loadBalance;
            private set
            {
                if (_loadBalance == value) return;
                _loadBalance = value;
                FirePropertyChangedEvent("LoadBalance");
            }
        }

        /// <summary>
        /// Holds the enum's zero value until the first reading arrives.
        /// </summary>
        public OverloadedState OverloadedState
        {
            get => _overloadedState;
            private set
            {
                if (_overloadedState == value) return;
                _overloadedState = value;
                FirePropertyChangedEvent("OverloadedState");
            }
        }

        public double LastUnloadWeight
        {
            get => _lastUnloadWeight;
            private set
            {
                if (_lastUnloadWeight == value) return;
                _lastUnloadWeight = value;
                FirePropertyChangedEvent("LastUnloadWeight");
            }
        }

        /// <summary>
        /// Scaled from the reading's TotalEmaWeight with the same 0.001 weight scale.
        /// </summary>
        public double EmaWeight
        {
            get => _emaWeight;
            private set
            {
                if (_emaWeight == value) return;
                _emaWeight = value;
                FirePropertyChangedEvent("EmaWeight");
            }
        }

        /// <summary>
        /// The uint is stored without conversion, and its unit comes from the controller reading.
        /// </summary>
        public uint LastUnloadTime
        {
            get => _lastUnloadTime;
            private set
            {
                if (_lastUnloadTime == value) return;
                _lastUnloadTime = value;
                FirePropertyChangedEvent("LastUnloadTime");
            }
        }

        /// <summary>
        /// The error properties pass nameof, so the event name follows a rename. The literal names
        /// used by the other setters and by Refresh do not.
        /// </summary>
        public LoadcellError Loadcell1Error
        {
            get => _loadcell1Error;
            private set
            {
                if (_loadcell1Error == value) return;
                _loadcell1Error = value;
                FirePropertyChangedEvent(nameof(Loadcell1Error));
            }
        }

        public LoadcellError Loadcell2Error
        {
            get => _loadcell2Error;
            private set
            {
                if (_loadcell2Error == value) return;
                _loadcell2Error = value;
                FirePropertyChangedEvent(nameof(Loadcell2Error));
            }
        }

        public LoadcellError Loadcell3Error
        {
            get => _loadcell3Error;
            private set
            {
                if (_loadcell3Error == value) return;
                _loadcell3Error = value;
                FirePropertyChangedEvent(nameof(Loadcell3Error));
            }
        }

        public LoadcellError Loadcell4Error
        {
            get => _loadcell4Error;
            private set
            {
                if (_loadcell4Error == value) return;
                _loadcell4Error = value;
                FirePropertyChangedEvent(nameof(Loadcell4Error));
            }
        }

        public LoadcellError Loadcell5Error
        {
            get => _loadcell5Error;
            private set
            {
                if (_loadcell5Error == value) return;
                _loadcell5Error = value;
                FirePropertyChangedEvent(nameof(Loadcell5Error));
            }
        }
    }
}
