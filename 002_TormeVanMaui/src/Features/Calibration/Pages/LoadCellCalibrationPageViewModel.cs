/*
 * Drives a load cell calibration page. It starts from the machine status parameter's reversal
 * flags and polarity bitmask; a user connected as master can change one cell's bit at a time, and
 * the whole mask is sent to the machine. It also counts connected Merlin boards so a single board
 * can be given one of two fixed addresses. On appearing it subscribes to connected-device updates
 * and turns on slave polling for a TCP manager; disappearing undoes both. Each device update
 * recounts Merlins on the main thread, and that count sets the status label, its colour and
 * whether the address commands can run.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.UI.Controls;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.Utils.Services;
using TormeVan.Common;
using TormeVan.Common.SavedProperties;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.Merlin;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Core.ModeManager;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.Protocol;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class LoadCellCalibrationPageViewModel(ILogProvider logProvider,
                                                      IBaseDeviceConnectionManager deviceConnectionManager,
                                                      IOperationModeManager modeManager,
                                                      IMachineControlParameter machineControlParameter,
                                                      IMerlinWeightParameter merlinWeightParameter,
                                                      IActiveFarmObjects activeFarmObjects,
                                                      IUnitSettings unitSettings,
                                                      IUserDialogs userDialogs,
                                                      BasePageService basePageService,
                                                      IVelmezoSavedProperties savedProperties,
                                                      IMachineStatusParameter machineStatusParameter) : BasePageViewModel(basePageService)
{
    private const int DeviceInfoPollingPeriodMs = 2000;

    // These match the default address of the merlins when set from this page
    private const ushort Merlin1 = 0xB5; // 181
    private const ushort Merlin2 = 0xB6; // 182

    /// <summary>
    /// Backs LoadCellPersistentFault, so that property reads and writes the saved value directly
    /// rather than a local copy.
    /// </summary>
    private IVelmezoSavedProperties _savedProperties = savedProperties;
    private readonly IBaseDeviceConnectionManager _deviceConnectionManager = deviceConnectionManager;
    private readonly IMachineControlParameter _machineControlParameter = machineControlParameter;
    private IUserDialogs _userDialogs = userDialogs;
    /// <summary>
    /// Last Merlin board found by UpdateControllers and the target of both address commands; null
    /// until a board has been seen.
    /// </summary>
    private IDeviceConnection _controller;
    private ILog _logger = logProvider.GetLogger<LoadCellCalibrationPageViewModel>();

    public IUnitSettings UnitSettings { get; } = unitSettings;

    /// <summary>
    /// The reversal flags are read once at construction and are not refreshed here; each toggle
    /// command uses its flag to choose between flipping and setting its bit.
    /// </summary>
    [ObservableProperty]
    bool _loadCell1Reversed = machineStatusParameter.Loadcell1Reversed;

    [ObservableProperty]
    bool _loadCell2Reversed = machineStatusParameter.Loadcell2Reversed;

    [ObservableProperty]
    bool _loadCell3Reversed = machineStatusParameter.Loadcell3Reversed;

    [ObservableProperty]
    bool _loadCell4Reversed = machineStatusParameter.Loadcell4Reversed;

    [ObservableProperty]
    bool _loadCell5Reversed = machineStatusParameter.Loadcell5Reversed;

    /// <summary>
    /// Number of Merlins connected to this machine
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SetMerlin1Command))]
    [NotifyCanExecuteChangedFor(nameof(SetMerlin2Command))]
    int _merlinCount;

    /// <summary>
    /// Text explaining the state of the Merlin count variable and next steps
    /// </summary>
    [ObservableProperty]
    string _merlinCountLabel = ResourceStrings.NoMerlin;

    /// <summary>
    /// Bitmask with one bit per cell: value 1 for cell 1, 2, 4, 8 and 16 for cell 5; each toggle
    /// updates this copy before sending it.
    /// </summary>
    [ObservableProperty]
    private ushort _loadCellPolarities = machineStatusParameter.LoadcellPolarities;

    /// <summary>
    /// Starts red to match the initial count of zero.
    /// </summary>
    [ObservableProperty]
    private Color _merlinCountColor = EColors.MauiFailRed;

    public bool IsConnectedAsMaster => ModeManager.IsConnectedAsMaster;

    public bool LoadCellPersistentFault
    {
        get => _savedProperties.LoadCellPersistentFault;
        set 
        {
            // Writes made before the page has loaded are dropped with no change notification, so
            // the saved value stays as it was.
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.LoadCellPersistentFault = value;
            OnPropertyChanged(nameof(LoadCellPersistentFault));
        }
    }
    /// <summary>
    /// Requires exactly one Merlin, so _controller refers to that single board when an address is
    /// sent.
    /// </summary>
    public bool CanExecuteSetMerline => IsConnectedAsMaster && MerlinCount == 1;

    public IMachineStatusParameter MachineStatusParameter { get; } = machineStatusParameter;
    public IOperationModeManager ModeManager { get; } = modeManager;
    public IMerlinWeightParameter MerlinWeightParameter { get; } = merlinWeightParameter;
    public IActiveFarmObjects ActiveFarmObjects { get; } = activeFarmObjects;

    /// <summary>
    /// Handles extra Dispatcher stuff for events that might update the UI elements
    /// </summary>
    public override Task OnAppearingAsync()
    {
        // UpdateControllers is async void, so this method does not wait for it; the count may
        // change up to three seconds after the page appears.
        UpdateControllers();

        // Start polling for device info
        _deviceConnectionManager.ConnectedDevicesUpdated += _tcpDeviceConnectionManager_ConnectedDevicesUpdated;
        // Only the TCP manager exposes PollSlaves; the flag is set on a pool thread and the write
        // is not awaited.
        if (_deviceConnectionManager is TcpDeviceConnectionManager tcpDeviceConnectionManager)
        {
            Task.Run(() => tcpDeviceConnectionManager.PollSlaves = true);
        }

        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        // Stop polling for device info
        _deviceConnectionManager.ConnectedDevicesUpdated -= _tcpDeviceConnectionManager_ConnectedDevicesUpdated;
        // Mirrors OnAppearingAsync so polling stops and no updates arrive while the page is
        // hidden.
        if (_deviceConnectionManager is TcpDeviceConnectionManager tcpDeviceConnectionManager)
        {
            Task.Run(() => tcpDeviceConnectionManager.PollSlaves = false);
        }

        return base.OnDisappearingAsync();
    }

    /// <summary>
    /// Get knowledge of the Merlin Parameters object
    /// </summary>
    async void UpdateControllers()
    {
        try
        {
            // Takes a snapshot so the list cannot change while it is being filtered.
            var controllers = _deviceConnectionManager.ConnectedDevices.ToList();
                    
            // An empty list is retried once after three seconds; if it is still empty, the count
            // below becomes zero.
            if (controllers.Count == 0)
            {
                await Task.Delay(TimeSpan.FromSeconds(3));
                controllers = _deviceConnectionManager.ConnectedDevices.ToList();
            }

            // Resetting first means each increment raises OnMerlinCountChanged: with two boards
            // the count goes 0, 1, 2 and ends on the too-many label.
            MerlinCount = 0;
            // Look for connected controllers that are Merlin boards
            foreach (var controller in controllers.Where(c => c.DeviceInformation.HardwarePlatform == HardwarePlatForm.ProductionMerlin))
            {
                MerlinCount++;
                _controller = controller;
            }
        }
        // Carry on with the handling of the message we're in
        catch (Exception e)
        {
            // Exceptions are logged and swallowed, because an async void method has no caller that
            // could observe them.
            _logger.Info("Handle Crash Exception:" + e);
        }
    }

    private void _tcpDeviceConnectionManager_ConnectedDevicesUpdated(object sender, IList<IDeviceConnection> connected)
    {
        // The event can arrive off the UI thread, and UpdateControllers sets bound properties, so
        // it is posted to the main thread.
        MainThread.BeginInvokeOnMainThread(UpdateControllers);
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    void LoadCell1Toggle()
    {

        // A cell that is not reversed has its bit flipped, while a reversed cell has it forced on.
        // Example with mask 5: not reversed gives 5^1 = 4, and a second press gives back 5;
        // reversed gives 5|1 = 5.
        ushort polarities = LoadCellPolarities;
        if (!LoadCell1Reversed)
        {
            polarities ^= 1;
        }
        else
        {
            polarities |= 1;
        }
        LoadCellPolarities = polarities;
        // The full mask is sent, so the other cells' bits go out unchanged with this one.
        _machineControlParameter.SendLoadcellsPolarities(Convert.ToUInt16(polarities));

    }
    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    void LoadCell2Toggle()
    {

        // Same pattern as cell 1, using bit value 2.
        ushort polarities = LoadCellPolarities;
        if (!LoadCell2Reversed)
        {
            polarities ^= 2;
        }
        else
        {
            polarities |= 2;
        }
        LoadCellPolarities = polarities;
        _machineControlParameter.SendLoadcellsPolarities(Convert.ToUInt16(polarities));

    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    void LoadCell3Toggle()
    {

        // Same pattern, using bit value 4.
        ushort polarities = LoadCellPolarities;
        if (!LoadCell3Reversed)
        {
            polarities ^= 4;
        }
        else
        {
            polarities |= 4;
        }
        LoadCellPolarities = polarities;
        _machineControlParameter.SendLoadcellsPolarities(Convert.ToUInt16(polarities));
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    void LoadCell4Toggle()
    {

        // Same pattern, using bit value 8.
        ushort polarities = LoadCellPolarities;
        if (!LoadCell4Reversed)
        {
            polarities ^= 8;
        }
        else
        {
            polarities |= 8;
        }
        LoadCellPolarities = polarities;
        _machineControlParameter.SendLoadcellsPolarities(Convert.ToUInt16(polarities));
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    void LoadCell5Toggle()
    {

        // Same pattern, using bit value 16.
        ushort polarities = LoadCellPolarities;
        if (!LoadCell5Reversed)
        {
            polarities ^= 16;
        }
        else
        {
            polarities |= 16;
        }
        LoadCellPolarities = polarities;
        _machineControlParameter.SendLoadcellsPolarities(Convert.ToUInt16(polarities));
    }

    /// <summary>
    /// Change the Merlin's address from the default to <see cref="Merlin1"/>
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanExecuteSetMerline))]
    void SetMerlin1()
    {
        // Send command out to device
        _machineControlParameter.SendMerlinAddress(Merlin1, _controller);
    }
    /// <summary>
    /// Change the Merlin's address from the default to <see cref="Merlin2"/>
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanExecuteSetMerline))]
    void SetMerlin2()
    {
        // Send command out to device
        _machineControlParameter.SendMerlinAddress(Merlin2, _controller);
    }

    /// <summary>
    /// Called in the MerlinCount setter.
    /// Adjusts the text and color of the label based on the new value
    /// </summary>
    partial void OnMerlinCountChanged(int value)
    {
        // Uses an empty serial number when no board has been stored yet.
        var serialNumber = _controller is null ? string.Empty : _controller.DeviceInformation.SerialNumber;
        // Zero gives the no-Merlin text, exactly one gives the ready text with the serial number,
        // and two or more gives the too-many text.
        MerlinCountLabel = value switch
        {
            0 => ResourceStrings.NoMerlin,
            1 => string.Format(ResourceStrings.SetMerlinReady, serialNumber),
            _ => ResourceStrings.TooManyMerlins
        };
        // Green only for exactly one board, the same case in which the address commands are
        // enabled.
        MerlinCountColor = value == 1 ? EColors.MauiSuccessGreen : EColors.MauiFailRed;
    }
}
