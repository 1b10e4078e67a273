/*
 * Pushes the app's unit settings and a zero-point value to the machine's digital display. Each
 * control parameter is sent only when the value reported in machine status differs from the wanted
 * one. Nothing is sent unless the app is connected as master. Checks run in a fixed order: display
 * rounding, then display unit, then zero point.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.ModeManager;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineStatus;
using System;

namespace TormeVan.Core.Services
{
    public class DigitalDisplayService : IDigitalDisplayService
    {
        private readonly ILog _logger;
        private readonly IUnitSettings _unitSettings;

        private readonly IOperationModeManager _modeManager;
        private readonly IMachineControlParameter _machineControlParameter;
        private readonly IMachineStatusParameter _machineStatusParameter;

        public DigitalDisplayService(
            ILogProvider logProvider,
            IUnitSettings unitSettings,
            IOperationModeManager modeManager,
            IMachineControlParameter machineControlParameter,
            IMachineStatusParameter machineStatusParameter)
        {
            _logger = logProvider.GetLogger<DigitalDisplayService>();
            _unitSettings = unitSettings;
            _modeManager = modeManager;
            _machineControlParameter = machineControlParameter;
            _machineStatusParameter = machineStatusParameter;
        }

        public void UpdateDigitalDisplay(int zeroPointValue)
        {
            int newResolution = (int)_unitSettings.WeightStep;
            if (!_modeManager.IsConnectedAsMaster)
            {
                return;
            }

            // Rounding is compared and sent whatever the unit type is, so it changes even for
            // UnitType.None.
            if ((int)_unitSettings.WeightStep != _machineStatusParameter.DisplayRounding)
            {
                _logger.Info($"Updating Digital Display Rounding to {_unitSettings.WeightStep}");
                _machineControlParameter.SendDisplayResolution(newResolution);
            }

            switch (_unitSettings.UnitType)
            {
                case UnitType.Weight:
                    if ((int)_unitSettings.WeightUnit != _machineStatusParameter.DisplayUnits
                        && _unitSettings.UnitType == UnitType.Weight)
                    {
                        _logger.Info($"Updating Digital Display unit to {_unitSettings.WeightUnit}");
                        _machineControlParameter.SendDisplaytUnit((int)_unitSettings.WeightUnit);
                    }
                    break;

                case UnitType.Volume:
                    // The display encodes volume units as the enum value plus 3. For example,
                    // VolumeUnit 1 is sent as 4, and a reported DisplayUnits of 4 counts as
                    // already matching.
                    if ((int)_unitSettings.VolumeUnit != _machineStatusParameter.DisplayUnits - 3
                        && _unitSettings.UnitType == UnitType.Volume)
                    {
                        _logger.Info($"Updating Digital Display unit to {_unitSettings.VolumeUnit}");
                        _machineControlParameter.SendDisplaytUnit((int)_unitSettings.VolumeUnit + 3);
                    }
                    break;

                // No unit is sent in this case, but the zero-point check below still runs.
                case UnitType.None:
                    _logger.Info("None UnitType. Do Nothing");
                    break;

                // Throws for an unknown unit type after the rounding may already have been sent,
                // and before the zero point is checked.
                default: throw new ArgumentException("Unexpected UnitType type");
            }

            // The zero point is sent only when it differs from the value the machine last
            // reported.
            if (zeroPointValue == _machineStatusParameter.ZeroPointValue)
            {
                return;
            }

            _logger.Info($"New Zero point value set: {zeroPointValue}");
            _machineControlParameter.SendZeroPointValue(zeroPointValue);
        }
    }
}
