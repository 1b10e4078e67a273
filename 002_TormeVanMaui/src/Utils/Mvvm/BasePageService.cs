/*
 * Bundles seven shared services into one object so a view model takes a single constructor
 * argument. BasePageViewModel copies six of them onto itself, all but HasInternetService, which is
 * only reachable through this object.
 */
using RenviRio.Communication;
using TormeVan.Common.SavedProperties;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Core.ModeManager;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Core.DataModels.Faults;
using TormeVan.Core.Services;

namespace TormeVan.Maui.Utils.Mvvm
{
    public class BasePageService
    {
        /// <summary>
        /// DeviceConnection and VelmezoSavedProperties are public readonly fields and the rest are
        /// get-only properties, so every member is fixed once construction ends.
        /// </summary>
        public readonly IDeviceConnection DeviceConnection;
        public readonly IVelmezoSavedProperties VelmezoSavedProperties;
        public IJoystickStatusesParameter JoystickStatusesParameter { get; }
        public IOperationModeManager OperationModeManager { get; }
        public IMachineStatusParameter MachineStatusParameter { get; }
        public IFaultCollectionProvider FaultCollectionProvider { get; }
        public IHasInternetService HasInternetService { get; }
        //constructor

        public BasePageService(IDeviceConnection deviceConnection,
                         IOperationModeManager operationModeManager,
                         IMachineStatusParameter machineStatusParameter,
                         IJoystickStatusesParameter joystickStatusesParameter,
                         IFaultCollectionProvider faultCollectionProvider,
                         IVelmezoSavedProperties velmezoSavedProperties,
                         IHasInternetService hasInternetService
            )
        {
            // Arguments are stored as given with no null checks, so a null service only fails
            // later at the point where that member is used.
            DeviceConnection = deviceConnection;
            MachineStatusParameter = machineStatusParameter;
            OperationModeManager = operationModeManager;
            JoystickStatusesParameter = joystickStatusesParameter;
            FaultCollectionProvider = faultCollectionProvider;
            VelmezoSavedProperties = velmezoSavedProperties;
            HasInternetService = hasInternetService;
        }
    }
}
