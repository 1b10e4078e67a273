/*
 * Mirrors two weights from the unload weight change parameter, the current or last unload and the
 * amount unloaded into the current truck, and derives volumes from them. The constructor
 * subscribes to the parameter's change events. When either weight changes, both are copied,
 * notifications go out for all four properties, and LastWeightUpdated fires last. Volumes are
 * recomputed on each read, so they follow the active crop's density as it stands at that moment.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.UnloadWeightChange;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// The weight of the unload in progress (or the last one) and the weight unloaded into the
    /// current truck, as the controller reports them, and their volumes at the active crop's
    /// density.
    /// </summary>
    public class LastUnloadValueService : ILastUnloadValueService
    {
        private readonly IUnloadWeightChangeParameter _unloadWeightChangeParameter;
        private readonly IActiveFarmObjects _activeFarmObjects;

        public LastUnloadValueService(IUnloadWeightChangeParameter unloadWeightChangeParameter, IActiveFarmObjects activeFarmObjects)
        {
            _unloadWeightChangeParameter = unloadWeightChangeParameter;
            _activeFarmObjects = activeFarmObjects;
            _unloadWeightChangeParameter.PropertyChanged += UnloadWeightChangeParameterOnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<EventArgs> LastWeightUpdated;

        public double LastUnloadUnloadingValue { get; private set; }
        public double TruckUnloadingAccumulatedWeight { get; private set; }
        public double LastUnloadUnloadingVolume => ToVolume(LastUnloadUnloadingValue);
        public double TruckUnloadingAccumulatedVolume => ToVolume(TruckUnloadingAccumulatedWeight);

        /// <summary>
        /// With no active crop the density passed is 0, and what the conversion returns then is up
        /// to UnitManager.
        /// </summary>
        private double ToVolume(double kg) => UnitManager.ConvertToSelectedVolume(kg, _activeFarmObjects.ActiveCrop?.Density ?? 0);

        private void UnloadWeightChangeParameterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored, so unrelated parameter changes raise no events.
            // Both weights are copied whichever of the two changed.
            if (e.PropertyName != nameof(IUnloadWeightChangeParameter.WeightUnloading) &&
                e.PropertyName != nameof(IUnloadWeightChangeParameter.CartloadUnloadingWeight))
                return;

            LastUnloadUnloadingValue = _unloadWeightChangeParameter.WeightUnloading;
            TruckUnloadingAccumulatedWeight = _unloadWeightChangeParameter.CartloadUnloadingWeight;
            RaisePropertyChanged(nameof(LastUnloadUnloadingValue));
            RaisePropertyChanged(nameof(TruckUnloadingAccumulatedWeight));
            // The volume properties have no backing values of their own, so their notifications
            // are raised here next to the weights they derive from.
            RaisePropertyChanged(nameof(LastUnloadUnloadingVolume));
            RaisePropertyChanged(nameof(TruckUnloadingAccumulatedVolume));
            LastWeightUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
