/*
 * Mirrors the controller's unload weight-change status as cached, observable values. Three
 * parameters are registered with the base container at High polling priority: the status block and
 * two gate-close enable flags. When one of them reports an update, its handler compares each
 * decoded value with a cached field. Only on a difference does it store the value, queue the
 * matching typed event to the device's main thread and, for status values, raise PropertyChanged.
 * Public properties read only these caches. The two Toggle methods write the inverted flag into
 * its parameter and announce it as ready to send, while the cache changes only when a later
 * ValueUpdated arrives.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace TormeVan.Parameters.UnloadWeightChange
{
   public class UnloadWeightChangeParameterContainer : ParameterContainer, INotifyPropertyChanged, IUnloadWeightChangeParameter
   {
      private UnloadWeightChangeParameter _unloadWeightChangeParameter;
      /// <summary>
      /// Used only to set its RequestUpdate flag when the unload total weight changes.
      /// </summary>
      private IUnloadDetectedParameter _unloadDetectedParameterContainer;
      private NumericParameter _targetGateCloseEnableParameter;
      private NumericParameter _speedDeterminedCloseEnableParameter;
      /// <summary>
      /// Supplies BeginInvokeOnMainThread, through which every typed event in this class is raised.
      /// </summary>
      private IFormsDevice _device;
      /// <summary>
      /// Each cached field from here down holds the last value seen for one property. Each starts
      /// at its type default (false, 0, default DateTime, the enum's zero value) and is written
      /// only inside the ValueUpdated handlers.
      /// </summary>
      private WeightChangeState _weightChangeState;
      private UnloadEventMode _unloadEventMode;
      private bool _weightTargetReached;
      private bool _targetGateCloseEnabled;
      private bool _speedDeterminedCloseEnabled;
      private double _filteredWeight;
      private double _topThresholdWeight;
      private double _unloadStartWeight;
      private double _unloadEndWeight;
      private double _weightUnloading;
      private double _unloadTotalWeight;
      private double _highSample;
      private double _lowSample;
      private double _bottomThresholdWeight;
      private double _cartloadTotalWeight;
      private double _cartloadUnloadingWeight;
      private DateTime _unloadStartDateTime;
      private double _residualWeightEstimate;
      private DateTime _unloadEndDateTime;
      private bool _weightAlarm1Reached;
      private bool _weightAlarm2Reached;
      private bool _weightAlarm3Reached;
      private bool _weightAlarm4Reached;

      /// <summary>
      /// Takes already-built parameters and only registers and subscribes to them, passing
      /// PollingPriority.High to the base container along with the device and connection.
      /// </summary>
      public UnloadWeightChangeParameterContainer(
         IFormsDevice device,
         IDeviceConnection deviceConnection,
         IUnloadDetectedParameter unloadDetectedParameterContainer,
         NumericParameter targetGateCloseEnableParameter,
         NumericParameter speedDeterminedCloseEnableParameter,
         UnloadWeightChangeParameter unloadWeightChangeParameter) :
         base(device, deviceConnection, PollingPriority.High)
      {

         _device = device;
         _unloadDetectedParameterContainer = unloadDetectedParameterContainer;
         _unloadWeightChangeParameter = unloadWeightChangeParameter;
         _targetGateCloseEnableParameter = targetGateCloseEnableParameter;
         _speedDeterminedCloseEnableParameter = speedDeterminedCloseEnableParameter;
         // Adding the parameters to the base Parameters collection places them in this container;
         // the subscriptions below are what turn their updates into cache changes and events.
         Parameters.Add(_unloadWeightChangeParameter);
         Parameters.Add(_targetGateCloseEnableParameter);
         Parameters.Add(_speedDeterminedCloseEnableParameter);
         // Because the caches start at defaults, a first update that reports the default is not a
         // change: a first FilteredWeight of 0.0 or a first WeightTargetReached of false raises no
         // event at all.
         _unloadWeightChangeParameter.ValueUpdated += _unloadWeightChangeParameter_ValueUpdated;
         _targetGateCloseEnableParameter.ValueUpdated += _targetGateCloseEnableParameter_ValueUpdated;
         _speedDeterminedCloseEnableParameter.ValueUpdated += _speedDeterminedCloseEnableParameter_ValueUpdated;
         // Sets the base container's RequestUpdate flag at construction; the same flag is set on
         // the unload-detected container whenever the total weight changes.
         RequestUpdate = true;
         ContainerType = ContainerId.UnloadWeightChangeStatus;
      }

      /// <summary>
      /// Each event fires only when its cached value actually changes, and it is queued to the main
      /// thread rather than raised on the thread that delivered the update.
      /// </summary>
      public event EventHandler<WeightChangeState> WeightChangeStateUpdated;
      public event EventHandler<UnloadEventMode> UnloadEventModeUpdated;
      public event EventHandler<Boolean> WeightTargetReachedUpdated;
      public event EventHandler<Boolean> TargetGateCloseEnabledUpdated;
      public event EventHandler<Boolean> SpeedGateCloseEnabledUpdated;
      public event EventHandler<Double> FilteredWeightUpdated;
      public event EventHandler<Double> TopThresholdWeightUpdated;
      public event EventHandler<Double> UnloadStartWeightUpdated;
      public event EventHandler<Double> UnloadEndWeightUpdated;
      public event EventHandler<Double> WeightUnloadingUpdated;
      public event EventHandler<Double> UnloadTotalWeightUpdated;
      public event EventHandler<Double> ResidualWeightEstimateUpdated;
      public event EventHandler<Double> HighSampleUpdated;
      public event EventHandler<Double> LowSampleUpdated;
      public event EventHandler<Double> BottomThresholdWeightUpdated;
      public event EventHandler<Double> CartloadTotalWeightUpdated;
      public event EventHandler<Double> CartloadUnloadingWeightUpdated;
      public event EventHandler<DateTime> UnloadStartDateTimeUpdated;
      public event EventHandler<DateTime> UnloadEndDateTimeUpdated;
      public event EventHandler<bool> WeightAlarm1ReachedUpdated;
      public event EventHandler<bool> WeightAlarm2ReachedUpdated;
      public event EventHandler<bool> WeightAlarm3ReachedUpdated;
      public event EventHandler<bool> WeightAlarm4ReachedUpdated;


      /// <summary>
      /// Gate-close enable flags raise only their typed event, not PropertyChanged, unlike the
      /// status values handled below.
      /// </summary>
      private void _targetGateCloseEnableParameter_ValueUpdated(Object sender, UInt32 e)
      {
         // BitConverter.ToBoolean reads just the byte at index 0, and any nonzero byte counts as
         // true.
         var enabled = BitConverter.ToBoolean(_targetGateCloseEnableParameter.GetBytes(), 0);
         if (_targetGateCloseEnabled != enabled)
         {
            _targetGateCloseEnabled = enabled;
            // The lambda reads the property when the main thread runs it, so it reports the
            // cache's value at that moment, not necessarily the value set just before it was
            // queued.
            _device.BeginInvokeOnMainThread(() =>
            {
               TargetGateCloseEnabledUpdated?.Invoke(this, TargetGateCloseEnabled);
            });
         }
      }
      private void _speedDeterminedCloseEnableParameter_ValueUpdated(Object sender, UInt32 e)
      {
         var enabled = BitConverter.ToBoolean(_speedDeterminedCloseEnableParameter.GetBytes(), 0);
         if (_speedDeterminedCloseEnabled != enabled)
         {
            _speedDeterminedCloseEnabled = enabled;
            _device.BeginInvokeOnMainThread(() =>
            {
               SpeedGateCloseEnabledUpdated?.Invoke(this, SpeedDeterminedCloseEnabled);
            });
         }
      }
      /// <summary>
      /// Each block below checks one status value independently, in a fixed order. A single update
      /// that changes several values queues one event per changed value, in that order, after
      /// storing each new value.
      /// </summary>
      private void _unloadWeightChangeParameter_ValueUpdated(object sender, UInt32 e)
      {
         ((UnloadWeightChangeParameter)sender).GetBytes();

         // Comparisons use exact equality, so for doubles any difference, however small, counts as
         // a change and fires events.
         if (_weightChangeState != _unloadWeightChangeParameter.WeightChangeState)
         {
            _weightChangeState = _unloadWeightChangeParameter.WeightChangeState;
            _device.BeginInvokeOnMainThread(() =>
            {
               WeightChangeStateUpdated?.Invoke(this, WeightChangeState);
            });
            // PropertyChanged is raised outside the main-thread lambda, so this code does not
            // queue it to the main thread the way it queues the typed event.
            FirePropertyChangedEvent("WeightChangeState");
         }

         if (_unloadEventMode != _unloadWeightChangeParameter.UnloadEventMode)
         {
            _unloadEventMode = _unloadWeightChangeParameter.UnloadEventMode;
            _device.BeginInvokeOnMainThread(() =>
            {
               UnloadEventModeUpdated?.Invoke(this, UnloadEventMode);
            });
            FirePropertyChangedEvent("UnloadEventMode");
         }

         // With exact comparison, a NaN reading never equals the cache, so a steady NaN
         // FilteredWeight would fire FilteredWeightUpdated and PropertyChanged on every update.
         if (_filteredWeight != _unloadWeightChangeParameter.FilteredWeight)
         {
            _filteredWeight = _unloadWeightChangeParameter.FilteredWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               FilteredWeightUpdated?.Invoke(this, FilteredWeight);
            });
            FirePropertyChangedEvent("FilteredWeight");
         }

         if (_topThresholdWeight != _unloadWeightChangeParameter.TopThresholdWeight)
         {
            _topThresholdWeight = _unloadWeightChangeParameter.TopThresholdWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               TopThresholdWeightUpdated?.Invoke(this, TopThresholdWeight);
            });
            FirePropertyChangedEvent("TopThresholdWeight");
         }

         if (_unloadStartWeight != _unloadWeightChangeParameter.UnloadStartWeight)
         {
            _unloadStartWeight = _unloadWeightChangeParameter.UnloadStartWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               UnloadStartWeightUpdated?.Invoke(this, UnloadStartWeight);
            });
            FirePropertyChangedEvent("UnloadStartWeight");
         }

         if (_unloadEndWeight != _unloadWeightChangeParameter.UnloadEndWeight)
         {
            _unloadEndWeight = _unloadWeightChangeParameter.UnloadEndWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               UnloadEndWeightUpdated?.Invoke(this, UnloadEndWeight);
            });
            FirePropertyChangedEvent("UnloadEndWeight");
         }

         if (_weightUnloading != _unloadWeightChangeParameter.WeightUnloading)
         {
            _weightUnloading = _unloadWeightChangeParameter.WeightUnloading;
            _device.BeginInvokeOnMainThread(() =>
            {
               WeightUnloadingUpdated?.Invoke(this, WeightUnloading);
            });
            FirePropertyChangedEvent("WeightUnloading");
         }

         // Example: a total going from 120.5 to 130.0 sets RequestUpdate on the unload-detected
         // container once. A following update still at 130.0 leaves the flag untouched.
         if (_unloadTotalWeight != _unloadWeightChangeParameter.UnloadTotalWeight)
         {
            _unloadDetectedParameterContainer.RequestUpdate = true;
            _unloadTotalWeight = _unloadWeightChangeParameter.UnloadTotalWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               UnloadTotalWeightUpdated?.Invoke(this, UnloadTotalWeight);
            });
            FirePropertyChangedEvent("UnloadTotalWeight");
         }

         // DateTime equality compares ticks only, so a value that differs from the cache only in
         // Kind is not treated as a change.
         if (_unloadStartDateTime != _unloadWeightChangeParameter.UnloadStartDateTime)
         {
            _unloadStartDateTime = _unloadWeightChangeParameter.UnloadStartDateTime;
            _device.BeginInvokeOnMainThread(() =>
            {
               UnloadStartDateTimeUpdated?.Invoke(this, UnloadStartDateTime);
            });
            FirePropertyChangedEvent("UnloadStartDateTime");
         }

         if (_unloadEndDateTime != _unloadWeightChangeParameter.UnloadEndDateTime)
         {
            _unloadEndDateTime = _unloadWeightChangeParameter.UnloadEndDateTime;
            _device.BeginInvokeOnMainThread(() =>
            {
               UnloadEndDateTimeUpdated?.Invoke(this, UnloadEndDateTime);
            });
            FirePropertyChangedEvent("UnloadEndDateTime");
         }

         if (_weightTargetReached != _unloadWeightChangeParameter.WeightTargetReached)
         {
            _weightTargetReached = _unloadWeightChangeParameter.WeightTargetReached;
            _device.BeginInvokeOnMainThread(() =>
            {
               WeightTargetReachedUpdated?.Invoke(this, WeightTargetReached);
            });
            FirePropertyChangedEvent("WeightTargetReached");
         }

         if (_residualWeightEstimate != _unloadWeightChangeParameter.ResidualWeightEstimate)
         {
            _residualWeightEstimate = _unloadWeightChangeParameter.ResidualWeightEstimate;
            _device.BeginInvokeOnMainThread(() =>
            {
               ResidualWeightEstimateUpdated?.Invoke(this, ResidualWeightEstimate);
            });
            FirePropertyChangedEvent("ResidualWeightEstimate");
         }

         if (_highSample != _unloadWeightChangeParameter.HighSample)
         {
            _highSample = _unloadWeightChangeParameter.HighSample;
            _device.BeginInvokeOnMainThread(() =>
            {
               HighSampleUpdated?.Invoke(this, HighSample);
            });
            FirePropertyChangedEvent("HighSample");
         }

         if (_lowSample != _unloadWeightChangeParameter.LowSample)
         {
            _lowSample = _unloadWeightChangeParameter.LowSample;
            _device.BeginInvokeOnMainThread(() =>
            {
               LowSampleUpdated?.Invoke(this, LowSample);
            });
            FirePropertyChangedEvent("LowSample");
         }

         if (_bottomThresholdWeight != _unloadWeightChangeParameter.BottomThresholdWeight)
         {
            _bottomThresholdWeight = _unloadWeightChangeParameter.BottomThresholdWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               BottomThresholdWeightUpdated?.Invoke(this, BottomThresholdWeight);
            });
            FirePropertyChangedEvent("BottomThresholdWeight");
         }

         if (_cartloadTotalWeight != _unloadWeightChangeParameter.CartloadTotalWeight)
         {
            _cartloadTotalWeight = _unloadWeightChangeParameter.CartloadTotalWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               CartloadTotalWeightUpdated?.Invoke(this, CartloadTotalWeight);
            });
            FirePropertyChangedEvent("CartloadTotalWeight");
         }

         if (_cartloadUnloadingWeight != _unloadWeightChangeParameter.CartloadUnloadingWeight)
         {
            _cartloadUnloadingWeight = _unloadWeightChangeParameter.CartloadUnloadingWeight;
            _device.BeginInvokeOnMainThread(() =>
            {
               CartloadUnloadingWeightUpdated?.Invoke(this, CartloadUnloadingWeight);
            });
            FirePropertyChangedEvent("CartloadUnloadingWeight");
         }

         // The four alarm flags are tracked separately, so one update may raise any combination of
         // their events, each only for a flag whose state changed.
         if (_weightAlarm1Reached != _unloadWeightChangeParameter.WeightAlarm1Reached)
         {
            _weightAlarm1Reached = _unloadWeightChangeParameter.WeightAlarm1Reached;
            _device.BeginInvokeOnMainThread(() =>
            {
               WeightAlarm1ReachedUpdated?.Invoke(this, WeightAlarm1Reached);
            });
            FirePropertyChangedEvent("WeightAlarm1Reached");
         }

         if (_weightAlarm2Reached != _unloadWeightChangeParameter.WeightAlarm2Reached)
         {
            _weightAlarm2Reached = _unloadWeightChangeParameter.WeightAlarm2Reached;
            _device.BeginInvokeOnMainThread(()=>
            {
               WeightAlarm2ReachedUpdated?.Invoke(this, WeightAlarm2Reached);
            });
            FirePropertyChangedEvent("WeightAlarm2Reached");
         }

         if (_weightAlarm3Reached != _unloadWeightChangeParameter.WeightAlarm3Reached)
         {
            _weightAlarm3Reached = _unloadWeightChangeParameter.WeightAlarm3Reached;
            _device.BeginInvokeOnMainThread(() =>
            {
               WeightAlarm3ReachedUpdated?.Invoke(this, WeightAlarm3Reached);
            });
            FirePropertyChangedEvent("WeightAlarm3Reached");
         }

         if (_weightAlarm4Reached != _unloadWeightChangeParameter.WeightAlarm4Reached)
         {
            _weightAlarm4Reached = _unloadWeightChangeParameter.WeightAlarm4Reached;
            _device.BeginInvokeOnMainThread(() =>
            {
               WeightAlarm4ReachedUpdated?.Invoke(this, WeightAlarm4Reached);
            });
            FirePropertyChangedEvent("WeightAlarm4Reached");
         }
      }

      /// <summary>
      /// Re-announces every Double property through PropertyChanged without reading the parameter
      /// again, so listeners simply re-read the cached values. The enum, bool and DateTime
      /// properties are not included, and no typed events fire.
      /// </summary>
      public void RefreshWeightReadings()
      {
         FirePropertyChangedEvent(nameof(WeightUnloading));
         FirePropertyChangedEvent(nameof(UnloadTotalWeight));
         FirePropertyChangedEvent(nameof(ResidualWeightEstimate));
         FirePropertyChangedEvent(nameof(TopThresholdWeight));
         FirePropertyChangedEvent(nameof(BottomThresholdWeight));
         FirePropertyChangedEvent(nameof(FilteredWeight));
         FirePropertyChangedEvent(nameof(UnloadStartWeight));
         FirePropertyChangedEvent(nameof(UnloadEndWeight));
         FirePropertyChangedEvent(nameof(CartloadTotalWeight));
         FirePropertyChangedEvent(nameof(CartloadUnloadingWeight));
         FirePropertyChangedEvent(nameof(HighSample));
         FirePropertyChangedEvent(nameof(LowSample));
      }

      /// <summary>
      /// Inverts the cached flag, not a fresh device value. Two calls made before a ValueUpdated
      /// changes the cache therefore both send the same value.
      /// </summary>
      public void ToggleTargetGateCloseEnabled()
      {
         // BitConverter.GetBytes(bool) yields a single byte, 1 or 0, which is the byte the
         // ValueUpdated handler reads back at index 0.
         _targetGateCloseEnableParameter.SetValue(BitConverter.GetBytes(!TargetGateCloseEnabled));
         // The value must be written into the parameter before it is announced, since the send
         // event carries the parameter object itself.
         FireParameterReadyToSendEvent(_targetGateCloseEnableParameter);
      }

      public void ToggleSpeedGateCloseEnabled()
      {
         _speedDeterminedCloseEnableParameter.SetValue(BitConverter.GetBytes(!SpeedDeterminedCloseEnabled));
         FireParameterReadyToSendEvent(_speedDeterminedCloseEnableParameter);
      }

      /// <summary>
      /// These properties expose only the cached fields and never query the device. They stay at
      /// their defaults until the corresponding handler has seen a differing value.
      /// </summary>
      public WeightChangeState WeightChangeState => _weightChangeState;

      public UnloadEventMode UnloadEventMode => _unloadEventMode;
      public bool WeightTargetReached => _weightTargetReached;
      public bool TargetGateCloseEnabled => _targetGateCloseEnabled;
      public bool SpeedDeterminedCloseEnabled => _speedDeterminedCloseEnabled;
      public Double FilteredWeight => _filteredWeight;
      public Double TopThresholdWeight => _topThresholdWeight;
      public Double UnloadStartWeight => _unloadStartWeight;
      public Double UnloadEndWeight => _unloadEndWeight;
      public Double WeightUnloading => _weightUnloading;
      public Double UnloadTotalWeight => _unloadTotalWeight;
      public Double HighSample => _highSample;
      public Double LowSample => _lowSample;
      public Double BottomThresholdWeight => _bottomThresholdWeight;
      public Double CartloadTotalWeight => _cartloadTotalWeight;
      public Double CartloadUnloadingWeight => _cartloadUnloadingWeight;
      public DateTime UnloadStartDateTime => _unloadStartDateTime;
      public Double ResidualWeightEstimate => _residualWeightEstimate;
      public DateTime UnloadEndDateTime => _unloadEndDateTime;
      public bool WeightAlarm1Reached => _weightAlarm1Reached;
      public bool WeightAlarm2Reached => _weightAlarm2Reached;
      public bool WeightAlarm3Reached => _weightAlarm3Reached;
      public bool WeightAlarm4Reached => _weightAlarm4Reached;
   }
}
