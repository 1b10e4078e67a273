/*
 * Exposes a device's preset file time as a property that updates from the device: the constructor
 * registers one unsigned 32-bit parameter, marks the container as the File type and subscribes to
 * the parameter's updates. Each update copies the new value into PresetFileTimeValue and raises a
 * property-changed notification for it.
 */
using System;
using System.Linq;
using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.FileParameters;

public class FileParameterContainer : ParameterContainer, IFileParameter
{
    private readonly NumericParameter _presetFileTimeParameter;
    
    public FileParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) : base(device, deviceConnection, PollingPriority.Low)
    {
        _presetFileTimeParameter = ParameterFactory.NumParam(ParameterType.U32, ParameterId.preset_file_time, "PresetFileTime", 0);
        
        // Populate Parameter Lists
        Parameters.Add(_presetFileTimeParameter);
        
        RequestUpdate = false;
        ContainerType = ContainerId.File;
        
        // Handlers are attached after the list is filled, so only parameters added above this loop
        // get wired.
        foreach (var min in Parameters.OfType<NumericParameter>())
        {
            min.ValueUpdated += OnParameterOnValueUpdated;
        }
    }
    
    private void OnParameterOnValueUpdated(object? sender, uint u)
    {
        if (!(sender is NumericParameter parameter))
            return;
        
        switch (parameter.Descriptor.Id)
        {
            case (uint) ParameterId.preset_file_time:
                PresetFileTimeValue = (uint)Convert.ToUInt32(parameter.Value);
                FirePropertyChangedEvent(nameof(PresetFileTimeValue));
                break;
            default:
                // Only the preset file time parameter is subscribed, so any other id landing here
                // throws; adding a numeric parameter needs its own case.
                throw new ArgumentOutOfRangeException();
        }
    }

    public uint PresetFileTimeValue { get; private set; } = 0;
}
