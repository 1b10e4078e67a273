/*
 * Builds the polling parameter containers for one device and connection. Each factory method takes
 * an identifier and a name from _paramNames, puts them in a descriptor, and wraps the descriptor
 * in a parameter object. It then hands one or more of these parameters, with the device and
 * connection, to a container. GetParameterContainers calls the factories in a fixed order and
 * returns a new list on each call. GetExtendedParameterContainers returns a separate one-item list
 * holding the farm-info container. The static name table is the only state shared between calls,
 * and within one call the unload-detected container is built first so one instance can serve two
 * containers.
 */
using System.Collections.Generic;
using Common.Tools;
using TormeVan.Parameters;
using TormeVan.Farm;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.MachineHours;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MemoryControl;
using TormeVan.Parameters.StoredParameters;
using RenviRio.Communication;
using RenviRio.Protocol;
using TormeVan.Parameters.UnloadWeightChange;
using TormeVan.Parameters.SmartFilterResult;
using TormeVan.Parameters.Logging;
using TormeVan.Parameters.WifiSettings;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Parameters.EepromCrcData;
using TormeVan.Parameters.ControllerFileCrc;
using TormeVan.Parameters.MasterdataFileCrc;
using TormeVan.Parameters.ControllerDateTime;
using TormeVan.Parameters.MasterMode;

namespace TormeVan.Parameters.Common
{
   /// <summary>
   /// Apart from the static name table, the class keeps no state. Every factory builds new objects
   /// on each call, so two calls with the same device and connection return two independent sets of
   /// containers that poll the same identifiers.
   /// </summary>
   public class ParameterContainers
   {
      /// <summary>
      /// Maps each ParameterId to the name passed into a descriptor. Factories read it through the
      /// indexer, which throws KeyNotFoundException when an id is absent, so a new parameter needs
      /// its entry here before any factory looks it up. A duplicate key in this initializer would
      /// make Add throw during static initialization, which surfaces as a
      /// TypeInitializationException the first time the class is used. Nothing in this class writes
      /// to the map after it is built.
      /// </summary>
      static Dictionary<ParameterId, string> _paramNames = new Dictionary<ParameterId, string>()
      {
         {ParameterId.AUTO_CONTROL_DISABLED_READ,               "AutoControlDisableReadOnly"           },
         {ParameterId.AUTO_CONTROL_DISABLE_WRITE,               "AutoControlDisableWrite"              },
         {ParameterId.AUGER_FOLD_REVERSE_SETTING,               "AugerFoldReverseSetting"              },
         {ParameterId.AUGER_GATE_REVERSE_SETTING,               "AugerGateReverseSetting"              },
         {ParameterId.AUGER_PIVOT_REVERSE_SETTING,              "AugerPivotReverseSetting"             },
         {ParameterId.AUGER_SPOUT_Z_REVERSE_SETTING,            "AugerSpoutZReverseSetting"            },
         {ParameterId.AUGER_SPOUTZ_HSTOP_MIN_ANGLE,             "AugerSpoutZHardstopMinSetting"        },
         {ParameterId.AUGER_SPOUTZ_HSTOP_MAX_ANGLE,             "AugerSpoutZHardstopMaxSetting"        },
         {ParameterId.AUGER_SPOUTZ_HSTOP_MIN_ANGLE_READ_ONLY,   "ReadonlyAugerSpoutZHardstopMinSetting"},
         {ParameterId.AUGER_SPOUTZ_HSTOP_MAX_ANGLE_READ_ONLY,   "ReadonlyAugerSpoutZHardstopMaxSetting"},
         {ParameterId.AUGER_GATE_MAX_DUTY_CYCLE_READ_ONLY,      "AugerGateMaxDutyCycleReadOnly"        },
         {ParameterId.AUGER_PIVOT_MAX_DUTY_CYCLE_READ_ONLY,     "AugerPivotMaxDutyCycleReadOnly"       },
         {ParameterId.AUGER_MAX_GATE_OPEN_READ_ONLY,            "AugerMaxGateOpenReadOnly"             },
         {ParameterId.AUGER_PIVOT_MIN_STOP_READ_ONLY,           "AugerPivotMinReadOnly"                },
         {ParameterId.AUGER_PIVOT_HOME_READ_ONLY,               "AugerPivotHomeReadOnly"               },
         {ParameterId.AUGER_X_MAX_DUTY_CYCLE_READ_ONLY,         "AugerXMaxDutyCycleReadOnly"           },
         {ParameterId.AUGER_Z_MAX_DUTY_CYCLE_READ_ONLY,         "AugerZMaxDutyCycleReadOnly"           },
         {ParameterId.AUGER_FOLD_MAX_DUTY_CYCLE_READ_ONLY,      "AugerFoldMaxDutyCycleReadOnly"        },
         {ParameterId.AUGER_FOLD_MIN_DUTY_CYCLE_READ_ONLY,      "AugerFoldMinDutyCycleReadOnly"        },
         {ParameterId.AUGER_SPOUTZ_HOME_DUTY_CYCLE_READ_ONLY,   "AugerSpoutzHomeDutyCycleReadOnly"     },
         {ParameterId.AUGER_PIVOT_AUTO_UP_READ_ONLY,            "AugerPivotAutoUpReadOnly"             },
         {ParameterId.AUGER_GATE_MAX_DUTY_CYCLE_SETTING,        "AugerGateMaxDutyCycleSetting"         },
         {ParameterId.AUGER_PIVOT_MAX_DUTY_CYCLE_SETTING,       "AugerPivotMaxDutyCycleSetting"        },
         {ParameterId.AUGER_MAX_GATE_OPEN_SETTING,              "AugerMaxGateOpenSetting"              },
         {ParameterId.AUGER_PIVOT_MIN_STOP_SETTING,             "AugerPivotMinStopSetting"             },
         {ParameterId.AUGER_PIVOT_HOME_SETTING,                 "AugerPivotHomeSetting"                },
         {ParameterId.AUGER_X_MAX_DUTY_CYCLE_SETTING,           "AugerXMaxDutyCycleSetting"            },
         {ParameterId.AUGER_Z_MAX_DUTY_CYCLE_SETTING,           "AugerZMaxDutyCycleSetting"            },
         {ParameterId.AUGER_FOLD_MAX_DUTY_CYCLE_SETTING,        "AugerFoldMaxDutyCycleSetting"         },
         {ParameterId.AUGER_FOLD_MIN_DUTY_CYCLE_SETTING,        "AugerFoldMinDutyCycleSetting"         },
         {ParameterId.AUGER_FOLD_SEAL_DUTY_CYCLE_SETTING,       "AugerFoldSealDutyCycleSetting"        },
         {ParameterId.AUGER_UNFOLD_SEAL_DUTY_CYCLE_SETTING,     "AugerUnfoldSealDutyCycleSetting"      },
         {ParameterId.AUGER_SPOUTZ_HOME_DUTY_CYCLE_SETTING,     "AugerSpoutzHomeDutyCycleSetting"      },
         {ParameterId.AUGER_PIVOT_AUTO_UP_SETTING,              "AugerPivotAutoUpSetting"              },
         {ParameterId.MODE_MASTER_STATUS,                       "ModeMasterStatus"                     },
         {ParameterId.MODE_REFRESH,                             "ModeRefresh"                          },
         {ParameterId.MODE_KEY,                                 "Mode"                                 },
         {ParameterId.MACHINE_STATUS,                           "MachineStatus"                        },
         {ParameterId.MERLIN_WEIGHT,                            "MerlinWeight"                         },
         {ParameterId.MERLIN_CONTROL,                           "MerlinSettings"                       },
         {ParameterId.MERLIN_CALIBRATE_ZERO,                    "MerlinCalibrateZero"                  },
         {ParameterId.MACHINE_HOURS,                            "MachineHours"                         },
         {ParameterId.MACHINE_SENSOR_READING,                   "MachineSensorReading"                 },
         {ParameterId.JOYSTICK_CONTROL,                         "JoysticControl"                       },
         {ParameterId.READONLY_JOYSTICK_STATUSES,               "ReadonlyJoystickStatuses"             },
         {ParameterId.MACHINE_CONTROL,                          "MachineControl"                       },
         {ParameterId.ACTIVE_FARM,                              "ActiveFarm"                           },
         {ParameterId.SET_ACTIVE_CROP_INFO,                     "ActiveCropInfo"                       },
         {ParameterId.SET_ACTIVE_FIELD_INFO,                    "ActiveFieldInfo"                      },
         {ParameterId.SET_ACTIVE_TRUCK_INFO,                    "ActiveTruckInfo"                      },
         {ParameterId.SET_ACTIVE_BIN_INFO,                      "ActiveBinInfo"                        },
         {ParameterId.SET_ACTIVE_OFFSET_INFO,                   "ActiveOffsetInfo"                     },
         {ParameterId.SET_ACTIVE_PARENT_TRUCK_INFO,             "ActiveParentTruckInfo"                },
         {ParameterId.SET_ACTIVE_DATA_CONTAINER_INFO,           "ActiveDataContainerInfo"              },
         {ParameterId.WEIGHT_TARGET_GATE_CLOSE_ENABLED,         "TargetGateCloseEnable"                },
         {ParameterId.SPEED_DETERMINED_GATE_CLOSE_ENABLED,      "SpeedDeterminedCloseEnable"           },
         {ParameterId.UNLOAD_WEIGHT_CHANGE_STATUS,              "UnloadWeightChange"                   },
         {ParameterId.UNLOAD_DETECTED_VALUES,                   "UnloadDetected"                       },
         {ParameterId.EEPROM_CRC_DATA,                          "EepromCrcData"                        },
         {ParameterId.SMART_FILTER_RESULT,                      "SmartFilterResult"                    },
         {ParameterId.RESET_NAND_COMMAND_ID,                    "ResetNandCommand"                     },
         {ParameterId.MASTERDATA_INITIALIZATION_STATE,          "MasterDataInitializedState"           },
         {ParameterId.RESTORE_FILES_PUSHED_STATE,               "RestoreFilesPushedState"              },
         {ParameterId.DISPLAY_UNIT,                             "DisplayUnit"                          },
         {ParameterId.DISPLAY_ROUNDING,                         "DisplayRounding"                      },
         {ParameterId.DISPLAY_TYPE,                             "DisplayType"                          },
         {ParameterId.CROP_MOISTURE,                            "CropMoisture"                         },
         {ParameterId.CROP_TEMPERATURE,                         "CropTemperature"                      },
         {ParameterId.EMA_ALPHA_1000THS,                        "EmaAlpha1000ths"                      },
         {ParameterId.ZERO_POINT_VALUE,                         "ZeroPointValue"                       },
         {ParameterId.CONTROLLER_FILE_CRC_STATUS,               "ControllerFileCrcStatus"              },
         {ParameterId.STEERLOCK_MODE,                           "SteerLockMode"                        },
         {ParameterId.AUTO_LOCK_THRESHOLD,                      "AutoLockThreshold"                    },
         {ParameterId.CONTROLLER_DATE_TIME,                     "ControllerDateTime"                   },
         {ParameterId.MANUAL_UNLOAD_CONTROL,                    "ManualUnloadControl"                  },
         {ParameterId.CART_NAME,                                "CartName"                             },
         {ParameterId.CART_SERIAL_NUMBER,                       "CartSerialNumber"                     },
         {ParameterId.WEIGHT_CHANGE_THRESHOLD,                  "WeightChangeThreshold"                },
         {ParameterId.CALIBRATION_FACTOR,                       "CalibrationFactor"                    },
         {ParameterId.LOADCELL_POLARITIES,                      "LoadcellPolarities"                   },
         {ParameterId.UNLOAD_TIMEOUT,                           "UnloadTimeout"                        },
         {ParameterId.BLOCK_CONFIDENCE,                         "BlockConfidence"                      },
         {ParameterId.END_UNLOAD_RATE,                          "EndUnloadRate"                        },
         {ParameterId.MERLIN_ADDRESS,                           "MerlinAddress"                        },
         {ParameterId.GENERIC_LOGGING,                          "GenericLogging"                       },
         {ParameterId.WEIGHT_LOGGING,                           "WeightLogging"                        },
         {ParameterId.DRIVE_LOGGING,                            "DriveLogging"                         },
         {ParameterId.AUGER_LOGGING,                            "AugerLogging"                         },
         {ParameterId.LOAD_LOGGING,                             "LoadLogging"                          },
         {ParameterId.WHEEL_SPEED_PPR,                          "WheelSpeedRevolutionsPerMinute"       },
         {ParameterId.PTO_SPEED_PPR,                            "PTOSpeedRevolutionsPerMinute"         },
         {ParameterId.WHEEL_RADIUS,                             "WheelRadius"                          },
         {ParameterId.WHEEL_DIRECTION_EMA_ALPHA,                "WheelDirectionEmaAlpha"               },
         {ParameterId.MINIMUM_GATE_CLOSE_WHEEL_SPEED,           "MinimumGateCloseWheelSpeed"           },
         {ParameterId.SPOUT_ACTIVE_FOLD_POSITION,               "SpoutActiveFoldPosition"              },
      };
      
      /// <summary>
      /// Builds the standard set of 22 containers for one device and connection. For the list
      /// initializer to compile, each factory's interface type must convert to
      /// IPollingParameterContainer. The list order follows the initializer exactly. The farm-info
      /// container from GetCurrentControllerFarmInfoParameter is not in this list and is only
      /// available through GetExtendedParameterContainers.
      /// </summary>
      public static IEnumerable<IPollingParameterContainer> GetParameterContainers(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         // Created ahead of the list because the same instance is needed twice: once as its own
         // entry and once as the dependency handed to the unload weight change container. Calling
         // GetUnloadDetectedParameter a second time instead would give the two containers separate
         // objects that do not share state.
         var unloadDetected = GetUnloadDetectedParameter(device, deviceConnection);
         // A new List is built on every call, so a caller that adds or removes entries changes
         // only its own copy.
         return new List<IPollingParameterContainer>()
         {
            GetMachineStatusParameterContainers(device, deviceConnection),
            GetMerlinWeightParameterContainers(device, deviceConnection),
            GetMachineHoursContainers(device, deviceConnection),
            GetMachineSensorReadingParameter(device, deviceConnection),
            GetJoystickControlParameter(device, deviceConnection),
            GetJoystickStatusesParameter(device, deviceConnection),
            GetMachineControlParameter(device, deviceConnection),
            GetSetCurrentControllerFarmInfoContainter(device, deviceConnection),
            GetModeParameterContainer(device, deviceConnection),
            GetModeRefreshContainer(device, deviceConnection),
            unloadDetected,
            GetUnloadWeightChangeContainer(device, deviceConnection, unloadDetected),
            GetSmartFilterResultParameter(device, deviceConnection),
            GetWifiParameterContainer(device, deviceConnection),
            GetMemoryControlParameter(device, deviceConnection),
            GetEepromCrcDataParameter(device, deviceConnection),
            GetControllerFileCrcParameter(device, deviceConnection),
            GetCartParameterContainer(device, deviceConnection),
            GetControllerDateTimeParameter(device, deviceConnection),
            GetStoredParameterControl(device, deviceConnection),
            GetLoggingParameter(device, deviceConnection),
            GetMerlinSettingsParameterContainers(device, deviceConnection)
         };
      }
      
      /// <summary>
      /// Returns a one-item list holding a fresh current-farm-info container. Together with
      /// GetParameterContainers this gives 23 containers, with no container type repeated across
      /// the two lists.
      /// </summary>
      public static IEnumerable<IPollingParameterContainer> GetExtendedParameterContainers(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         return new List<IPollingParameterContainer>()
         {
            GetCurrentControllerFarmInfoParameter(device, deviceConnection)
         };
      }

      #region ModeParameter
      /// <summary>
      /// Builds the mode refresh container around a single numeric parameter with identifier 1506.
      /// GetModeParameterContainer uses 1505 with the same type code and trailing arguments, so the
      /// two differ only in identifier and name.
      /// </summary>
      private static IModeRefreshParameter GetModeRefreshContainer(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var modeRefreshParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1506, _paramNames[ParameterId.MODE_REFRESH], false, 4));
         var container = new ModeRefreshParameterContainer(device, deviceConnection, modeRefreshParameter);
         return container;
      }

      /// <summary>
      /// Private, so the mode key container is reachable only through GetParameterContainers. It
      /// holds one parameter, identifier 1505, named through the MODE_KEY entry.
      /// </summary>
      private static IModeKeyParameter GetModeParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var modeKeyParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1505, _paramNames[ParameterId.MODE_KEY], false, 4));
         var container = new ModeKeyParameterContainer(device, deviceConnection, modeKeyParameter);
         return container;
      }
      #endregion

      #region MachineStatusParameter

      /// <summary>
      /// Public factory for machine status. It builds one MachineStatusParameter (id 1500) plus
      /// thirteen NumericParameter objects and passes them to the container by position. Because
      /// all thirteen share one type, swapping two of them would still compile but bind an
      /// identifier to the wrong slot. The argument order must therefore stay in step with
      /// MachineStatusParameterContainer's constructor.
      /// </summary>
      public static IMachineStatusParameter GetMachineStatusParameterContainers(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         // Identifier 2131 is the read side of the auto-control disable flag.
         // GetMachineControlParameter writes the flag through a separate identifier, 1046, held by
         // a different parameter object in a different container.
         var enableAutoControlEnableReadParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 2131, _paramNames[ParameterId.AUTO_CONTROL_DISABLED_READ], false, 1));

         // The descriptor takes only the id and the name. This differs from the
         // NumericParameterDescriptor entries around it, which also take a type code and two
         // further arguments.
         var machineStatusParam =
            new MachineStatusParameter(new MachineStatusParameterDescriptor(1500, _paramNames[ParameterId.MACHINE_STATUS]));

         // Identifiers 1116, 1114, 1115, 1119, 1117, 1118, 1076, 1103, 1107 and 1068 are built
         // here and again in GetMachineControlParameter, as distinct objects. Changing an
         // identifier or type code in one method leaves the other untouched.
         var autoLockThresholdParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1116, _paramNames[ParameterId.AUTO_LOCK_THRESHOLD], false, 4));

         // Display unit (1114), rounding (1115) and type (1119) match displayUnitSetting,
         // displayRoundingSetting and displayTypeSetting in GetMachineControlParameter, with the
         // same type code and trailing arguments.
         var displayUnitParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1114, _paramNames[ParameterId.DISPLAY_UNIT], false, 2));
         
         var displayRoundingParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1115, _paramNames[ParameterId.DISPLAY_ROUNDING], false, 2));

         var displayType =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
               1119, _paramNames[ParameterId.DISPLAY_TYPE], false, 2));
         
         var cropMoistureParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 2175, _paramNames[ParameterId.CROP_MOISTURE], false, 2));

         // In this method, crop temperature and the zero point value are the only numeric
         // parameters whose fourth argument is true; every other entry passes false.
         var cropTemperatureParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_05, 2176, _paramNames[ParameterId.CROP_TEMPERATURE], true, 2));
         
         // EMA alpha (1117) and the zero point (1118) match their copies in
         // GetMachineControlParameter argument for argument: TYPE_02, false, 4 and TYPE_06, true,
         // 4.
         var emaAlpha =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1117, _paramNames[ParameterId.EMA_ALPHA_1000THS], false, 4));

         var zeroPointValue =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1118, _paramNames[ParameterId.ZERO_POINT_VALUE], true, 4));

         // Load cell polarities use identifier 1076 with TYPE_01, false, 2, the same arguments as
         // the copy built in GetMachineControlParameter.
         var loadCellPolarities =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1076, _paramNames[ParameterId.LOADCELL_POLARITIES], false, 2));
         
         var wheelDirectionEmaAlphaParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1103, _paramNames[ParameterId.WHEEL_DIRECTION_EMA_ALPHA], false, 4));

         var minWheelSpeedWhenCloseGatesParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1107, _paramNames[ParameterId.MINIMUM_GATE_CLOSE_WHEEL_SPEED], false, 4));
         
         var spoutFoldPosition =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1068, _paramNames[ParameterId.SPOUT_ACTIVE_FOLD_POSITION], false, 4));

         var machineStatusParamContainer = new MachineStatusParameterContainer(device, deviceConnection,
            enableAutoControlEnableReadParam,
            machineStatusParam,
            autoLockThresholdParam,
            displayUnitParam,
            displayRoundingParam,
            displayType,
            cropMoistureParam,
            cropTemperatureParam,
            emaAlpha,
            zeroPointValue,
            loadCellPolarities,
            wheelDirectionEmaAlphaParam,
            minWheelSpeedWhenCloseGatesParam,
            spoutFoldPosition);
         return machineStatusParamContainer;
      }
      #endregion
      
      #region MachineHoursContainer

      /// <summary>
      /// Wraps the weight reading, identifier 1501, in its own container. Unlike the Merlin
      /// settings container built below, it carries no numeric parameters.
      /// </summary>
      public static IMerlinWeightParameter GetMerlinWeightParameterContainers(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var merlinWeightParameter =
            new MerlinWeightParameter(new MerlinWeightParameterDescriptor(1501,
               _paramNames[ParameterId.MERLIN_WEIGHT]));

         return new MerlinWeightParameterContainer(device, deviceConnection, merlinWeightParameter);
      }
      
      /// <summary>
      /// Public factory for the Merlin settings container. It is built from one
      /// MerlinSettingsParameter (id 1551) and six numeric parameters, and it is also the last
      /// entry in GetParameterContainers.
      /// </summary>
      public static IMerlinSettingsParameter GetMerlinSettingsParameterContainers(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         // The zero-calibration command at 2055 uses TYPE_11 with a trailing 1. This class uses
         // the same pairing for the auto-control flags, the reverse settings, pivot auto up and
         // the logging flags.
         var enableMerlinZeroParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11,
               2055, _paramNames[ParameterId.MERLIN_CALIBRATE_ZERO], false, 1));
            
         var merlinSettingsParameter =
            new MerlinSettingsParameter(new MerlinSettingsParameterDescriptor(1551,
               _paramNames[ParameterId.MERLIN_CONTROL]));

         // Scale is set through an object initializer on the descriptor, so it is assigned after
         // the constructor runs and only to this descriptor. The weight change threshold gets 2
         // and the unload timeout below gets 3. Every other descriptor in this class keeps
         // whatever default its type provides.
         var weightChangeThresholdParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
               1021, _paramNames[ParameterId.WEIGHT_CHANGE_THRESHOLD], false, 4)
            {
               Scale = 2
            });

         // Calibration factor (1097) is TYPE_02 with a trailing 4 and, unlike the threshold above
         // it, has no Scale override.
         var calibrationFactorParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
               1097, _paramNames[ParameterId.CALIBRATION_FACTOR], false, 4));

         var unloadTimeOutParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
               1022, _paramNames[ParameterId.UNLOAD_TIMEOUT], false, 4)
            {
               Scale = 3,
            });

         // Block confidence uses TYPE_00 with a trailing 1, the same pairing as the two gate-close
         // enable flags in GetUnloadWeightChangeContainer.
         var blockConfidenceParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_00,
               1029, _paramNames[ParameterId.BLOCK_CONFIDENCE], false, 1));

         var unloadRateParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
               1072, _paramNames[ParameterId.END_UNLOAD_RATE], false, 2));

         // Seven parameters go to the container in declaration order: zero command, settings,
         // threshold, calibration factor, timeout, block confidence, unload rate.
         var merlinSettingsParamContainer = new MerlinSettingsParameterContainer(device, deviceConnection,
            enableMerlinZeroParameter,
            merlinSettingsParameter,
            weightChangeThresholdParameter,
            calibrationFactorParameter,
            unloadTimeOutParameter,
            blockConfidenceParameter,
            unloadRateParameter);
         
         return merlinSettingsParamContainer;
      }

      /// <summary>
      /// Single-parameter container for identifier 1502. The descriptor takes only the id and name,
      /// with no type code or trailing arguments.
      /// </summary>
      public static IMachineHoursParameter GetMachineHoursContainers(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var machineHoursParameter =
            new MachineHoursParameter(new MachineHoursParameterDescriptor(1502, _paramNames[ParameterId.MACHINE_HOURS]));

         var machineHoursParamContainer = new MachineHoursParameterContainer(device, deviceConnection, machineHoursParameter);
         return machineHoursParamContainer;
      }
      #endregion

      #region MachineSensorReadingParameter
      /// <summary>
      /// Builds the sensor reading container from three groups. The first is a
      /// MachineSensorReadingParameter (id 1503). The second is thirteen read-only auger values
      /// with ids between 2150 and 2170. The third is three wheel and PTO settings.
      /// </summary>
      public static IMachineSensorReadingParameter GetMachineSensorReadingParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var machineSensorReadingParameter =
            new MachineSensorReadingParameter(new MachineSensorReadingParameterDescriptor(1503, _paramNames[ParameterId.MACHINE_SENSOR_READING]));

         // The two spout hard-stop read-only values are the only RefreshableNumericParameter
         // instances in this container; the other read-only values are plain NumericParameter. The
         // matching writable settings in GetMachineControlParameter use ids 1089 and 1090.
         var augerSpouthZStopMinAngleReadOnlyParameter = new RefreshableNumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2152, _paramNames[ParameterId.AUGER_SPOUTZ_HSTOP_MIN_ANGLE_READ_ONLY], false, 2));

         var augerSpouthZStopMaxAngleReadOnlyParameter = new RefreshableNumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2153,
            _paramNames[ParameterId.AUGER_SPOUTZ_HSTOP_MAX_ANGLE_READ_ONLY], false, 2));

         // Read-only values and their writable settings use different identifiers. For example,
         // gate max duty cycle is read from 2150 here and set through 1030 in
         // GetMachineControlParameter, both with TYPE_02 and a trailing 4.
         var augerGateMaxDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_02,
            2150,
            _paramNames[ParameterId.AUGER_GATE_MAX_DUTY_CYCLE_READ_ONLY], false, 4));

         // Max gate open is read at 2167 here and set at 1035. Pivot min stop (2168) and pivot
         // home (2170) pair with 1036 and 1056 in GetMachineControlParameter, all TYPE_01 with a
         // trailing 2.
         var augerMaxGateOpenReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2167,
            _paramNames[ParameterId.AUGER_MAX_GATE_OPEN_READ_ONLY], false, 2));

         var augerPivotMinReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2168,
            _paramNames[ParameterId.AUGER_PIVOT_MIN_STOP_READ_ONLY], false, 2));

         var augerPivotActiveHomeReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2170,
            _paramNames[ParameterId.AUGER_PIVOT_HOME_READ_ONLY], false, 2));

         // Pivot max duty cycle is read at 2151 and set at 1031, both TYPE_02 with a trailing 4.
         // Pivot auto up follows at 2169, and its setting is 1055; both are TYPE_11 with a
         // trailing 1.
         var augerPivotMaxDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_02,
            2151,
            _paramNames[ParameterId.AUGER_PIVOT_MAX_DUTY_CYCLE_READ_ONLY], false, 4));
         var augerPivotAutoUpReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_11,
            2169,
            _paramNames[ParameterId.AUGER_PIVOT_AUTO_UP_READ_ONLY], false, 1));
         var augerXMaxDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2161,
            _paramNames[ParameterId.AUGER_X_MAX_DUTY_CYCLE_READ_ONLY], false, 2));
         var augerZMaxDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2163,
            _paramNames[ParameterId.AUGER_Z_MAX_DUTY_CYCLE_READ_ONLY], false, 2));
         // Fold min (2165) is built before fold max (2164), and the container receives them in
         // that order. The argument order runs min then max even though the identifiers run the
         // other way.
         var augerFoldMinDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2165,
            _paramNames[ParameterId.AUGER_FOLD_MIN_DUTY_CYCLE_READ_ONLY], false, 2));
         var augerFoldMaxDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2164,
            _paramNames[ParameterId.AUGER_FOLD_MAX_DUTY_CYCLE_READ_ONLY], false, 2));
         // Spout Z home duty cycle is read at 2166; its writable setting is 1091 in
         // GetMachineControlParameter.
         var spoutZhHomeDutyCycleReadOnlyParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            2166,
            _paramNames[ParameterId.AUGER_SPOUTZ_HOME_DUTY_CYCLE_READ_ONLY], false, 2));
         
         // Ids 1008, 1010 and 1009 are built again in GetMachineControlParameter with identical
         // arguments. The two objects for each id are independent of each other.
         var wheelSpeedPprSetting = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            1008,
            _paramNames[ParameterId.WHEEL_SPEED_PPR], false, 2));
         var ptoSpeedPprSetting = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            1010,
            _paramNames[ParameterId.PTO_SPEED_PPR], false, 2));
         var wheelRadiusParameter = new NumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_01,
            1009,
            _paramNames[ParameterId.WHEEL_RADIUS], false, 2));

         // Seventeen parameters follow the connection. Their sequence must match
         // MachineSensorReadingParameterContainer's constructor, because nearly all of them are
         // NumericParameter and a misordering would still compile.
         var machineSensorReadingParamContainer = new MachineSensorReadingParameterContainer(device, deviceConnection,
            machineSensorReadingParameter, 
            augerSpouthZStopMinAngleReadOnlyParameter, 
            augerSpouthZStopMaxAngleReadOnlyParameter, 
            augerGateMaxDutyCycleReadOnlyParameter,
            augerMaxGateOpenReadOnlyParameter,
            augerPivotMinReadOnlyParameter,
            augerPivotActiveHomeReadOnlyParameter,
            augerPivotMaxDutyCycleReadOnlyParameter,
            augerPivotAutoUpReadOnlyParameter,
            augerXMaxDutyCycleReadOnlyParameter,
            augerZMaxDutyCycleReadOnlyParameter,
            augerFoldMinDutyCycleReadOnlyParameter,
            augerFoldMaxDutyCycleReadOnlyParameter,
            spoutZhHomeDutyCycleReadOnlyParameter,
            wheelSpeedPprSetting,
            ptoSpeedPprSetting,
            wheelRadiusParameter);

         return machineSensorReadingParamContainer;
      }
      #endregion
      
      #region JoystickControlParameter
      /// <summary>
      /// Builds the control side of the joystick at identifier 1504. The statuses container below
      /// uses 1508 and its own parameter type; beyond the device and connection, the two containers
      /// share nothing in this class.
      /// </summary>
      public static IJoystickControlParameter GetJoystickControlParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var joystickControlParameter =
            new JoystickControlParameter(new JoystickControlParameterDescriptor(1504, _paramNames[ParameterId.JOYSTICK_CONTROL]));

         var joystickControlParamContainer = new JoystickControlParameterContainer(device, deviceConnection, joystickControlParameter);
         return joystickControlParamContainer;
      }
      
      /// <summary>
      /// Public like the control factory. The read-only joystick statuses at 1508 go through
      /// JoystickStatusesParameter, a type separate from the control parameter.
      /// </summary>
      public static IJoystickStatusesParameter GetJoystickStatusesParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var joystickStatusesParameter =
            new JoystickStatusesParameter(new JoystickStatusesParameterDescriptor(1508, _paramNames[ParameterId.READONLY_JOYSTICK_STATUSES]));

         var joystickStatusesParamContainer = new JoystickStatusesParameterContainer(device, deviceConnection, joystickStatusesParameter);
         return joystickStatusesParamContainer;
      }
      #endregion
      
      #region MachineControlParameter
      
      /// <summary>
      /// The largest factory. It builds one MachineControlParameter (id 1550) followed by
      /// thirty-six numeric parameters, which are passed by position. Because they are all
      /// NumericParameter, reordering them compiles silently, so the argument list must match
      /// MachineControlParameterContainer's constructor slot for slot.
      /// </summary>
      public static IMachineControlParameter GetMachineControlParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var machineControlParameter =
            new MachineControlParameter(new MachineControlParameterDescriptor(1550, _paramNames[ParameterId.MACHINE_CONTROL]));

         // Write side of the auto-control disable flag at 1046. Its read side is identifier 2131,
         // built in GetMachineStatusParameterContainers.
         var enableAutoControlEnableWriteParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 1046, _paramNames[ParameterId.AUTO_CONTROL_DISABLE_WRITE], false, 1));
         
         // All four reverse settings (1062, 1063, 1064, 1066) use TYPE_11 with a trailing 1.
         var augerFoldReverseSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 1062, _paramNames[ParameterId.AUGER_FOLD_REVERSE_SETTING], false, 1));
         var augerGateReverseSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 1063, _paramNames[ParameterId.AUGER_GATE_REVERSE_SETTING], false, 1));
         var augerPivotReverseSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 1064, _paramNames[ParameterId.AUGER_PIVOT_REVERSE_SETTING], false, 1));
         var augerSpoutZReverseSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 1066, _paramNames[ParameterId.AUGER_SPOUT_Z_REVERSE_SETTING], false, 1));

         // Writable spout Z hard-stop limits at 1089 and 1090. Their read-only values are 2152 and
         // 2153 in the sensor reading container.
         var augerSpouthZStopMinAngle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1089, _paramNames[ParameterId.AUGER_SPOUTZ_HSTOP_MIN_ANGLE], false, 2));
         var augerSpouthZStopMaxAngle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1090, _paramNames[ParameterId.AUGER_SPOUTZ_HSTOP_MAX_ANGLE], false, 2));
         // Gate (1030) and pivot (1031) max duty cycle are TYPE_02 with a trailing 4. The gate
         // open limit, pivot min stop and pivot home use TYPE_01 with a trailing 2.
         var augerGateMaxDutyCyle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
            1030, _paramNames[ParameterId.AUGER_GATE_MAX_DUTY_CYCLE_SETTING], false, 4));
         var augerMaxGateOpen = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1035, _paramNames[ParameterId.AUGER_MAX_GATE_OPEN_SETTING], false, 2));
         var augerPivotMinStop =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1036, _paramNames[ParameterId.AUGER_PIVOT_MIN_STOP_SETTING], false, 2));
         var augerPivotHome =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1056, _paramNames[ParameterId.AUGER_PIVOT_HOME_SETTING], false, 2));
         var augerPivotMaxDutyCyle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
            1031, _paramNames[ParameterId.AUGER_PIVOT_MAX_DUTY_CYCLE_SETTING], false, 4));
         var augerPivotAutoUp =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11, 1055, _paramNames[ParameterId.AUGER_PIVOT_AUTO_UP_SETTING], false, 1));
         // The X max duty cycle (1108) is TYPE_01 with a trailing 2, while the Z max duty cycle
         // (1112) is TYPE_02 with a trailing 4.
         var augerXMaxDutyCycle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1108, _paramNames[ParameterId.AUGER_X_MAX_DUTY_CYCLE_SETTING], false, 2));
         var augerZMaxDutyCycle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
            1112, _paramNames[ParameterId.AUGER_Z_MAX_DUTY_CYCLE_SETTING], false, 4));
         var augerFoldMinDutyCycle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1042, _paramNames[ParameterId.AUGER_FOLD_MIN_DUTY_CYCLE_SETTING], false, 2));
         var augerFoldMaxDutyCycle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1043, _paramNames[ParameterId.AUGER_FOLD_MAX_DUTY_CYCLE_SETTING], false, 2));
         // Fold seal and unfold seal duty cycles (1110, 1111) have no read-only value in
         // GetMachineSensorReadingParameter, unlike most of the auger settings here.
         var augerFoldDutyCycleAfterSealTimeOut = 
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 
               1110, 
               _paramNames[ParameterId.AUGER_FOLD_SEAL_DUTY_CYCLE_SETTING], false, 2));
         var augerFoldDutyCycleAfterUnSealTimeOut = 
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 
               1111, 
               _paramNames[ParameterId.AUGER_UNFOLD_SEAL_DUTY_CYCLE_SETTING], false, 2));
         // Spout Z home duty cycle setting at 1091; its read-only value is 2166.
         var augerSpoutzHomeDutyCycle = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1091, _paramNames[ParameterId.AUGER_SPOUTZ_HOME_DUTY_CYCLE_SETTING], false, 2));
         // Display settings at 1114, 1115 and 1119 repeat the machine status entries, but as
         // separate objects held by this container.
         var displayUnitSetting = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1114, _paramNames[ParameterId.DISPLAY_UNIT], false, 2));
         var displayRoundingSetting = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1115, _paramNames[ParameterId.DISPLAY_ROUNDING], false, 2));
         var displayTypeSetting = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
            1119, _paramNames[ParameterId.DISPLAY_TYPE], false, 2));
         var emaAlphaSetting = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02,
            1117, _paramNames[ParameterId.EMA_ALPHA_1000THS], false, 4));
         var zeroPointValue = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06,
            1118, _paramNames[ParameterId.ZERO_POINT_VALUE], true, 4));
         // Steer lock mode and manual unload control use TYPE_12. Elsewhere in this class, that
         // type code appears only for the reset NAND command in GetMemoryControlParameter.
         var steerlockModeSetting = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_12, 
            1059, _paramNames[ParameterId.STEERLOCK_MODE], false, 1));
         var epromManualControl = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_12, 
            1028, _paramNames[ParameterId.MANUAL_UNLOAD_CONTROL], false, 1));
         // Auto lock threshold at 1116 repeats the machine status entry, with the same type code
         // and trailing arguments.
         var autoLockThresholdSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1116, _paramNames[ParameterId.AUTO_LOCK_THRESHOLD], false, 4));
         
         var loadCellPolarities =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1076, _paramNames[ParameterId.LOADCELL_POLARITIES], false, 2));

         // The Merlin address uses identifier 10, far below the 1000-range ids around it. It is
         // carried in the machine control container, not the Merlin settings container.
         var merlinAddress =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_00, 
               10, 
               _paramNames[ParameterId.MERLIN_ADDRESS], false, 1));
         
         // The wheel speed, PTO speed and wheel radius settings repeat the three built in
         // GetMachineSensorReadingParameter, with the same ids and arguments.
         var wheelSpeedPprSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
               1008,
               _paramNames[ParameterId.WHEEL_SPEED_PPR], false, 2));
         
         var ptoSpeedPprSetting =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
               1010,
               _paramNames[ParameterId.PTO_SPEED_PPR], false, 2));

         var wheelRadius =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01,
               1009,
               _paramNames[ParameterId.WHEEL_RADIUS], false, 2));

         var wheelDirectionEmaAlphaParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1103, _paramNames[ParameterId.WHEEL_DIRECTION_EMA_ALPHA], true, 4));

         var minWheelSpeedWhenCloseGatesParam =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1107, _paramNames[ParameterId.MINIMUM_GATE_CLOSE_WHEEL_SPEED], true, 4));
         
         var spoutFoldPosition =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_06, 1068, _paramNames[ParameterId.SPOUT_ACTIVE_FOLD_POSITION], true, 4));

         // The container receives the parameters in the order they are declared above. That order
         // must match the constructor's slots, since a swap between numeric parameters would not
         // be caught at compile time.
         var machineControlParamContainer = new MachineControlParameterContainer(device, deviceConnection,
            machineControlParameter,
            enableAutoControlEnableWriteParam,
            augerFoldReverseSetting,
            augerGateReverseSetting,
            augerPivotReverseSetting,
            augerSpoutZReverseSetting,
            
            augerSpouthZStopMinAngle,
            augerSpouthZStopMaxAngle,
            
            augerGateMaxDutyCyle,
            augerMaxGateOpen,
            augerPivotMinStop,
            augerPivotHome,
            augerPivotMaxDutyCyle,
            augerPivotAutoUp,
            augerXMaxDutyCycle,
            augerZMaxDutyCycle,
            augerFoldMinDutyCycle,
            augerFoldMaxDutyCycle,
            augerFoldDutyCycleAfterSealTimeOut,
            augerFoldDutyCycleAfterUnSealTimeOut,
            augerSpoutzHomeDutyCycle,
            displayUnitSetting,
            displayRoundingSetting,
            displayTypeSetting,
            emaAlphaSetting,
            zeroPointValue,
            steerlockModeSetting,
            epromManualControl,
            autoLockThresholdSetting,
            loadCellPolarities,
            merlinAddress,
            wheelSpeedPprSetting,
            ptoSpeedPprSetting,
            wheelRadius,
            wheelDirectionEmaAlphaParam,
            minWheelSpeedWhenCloseGatesParam,
            spoutFoldPosition);

         return machineControlParamContainer;
      }
      #endregion

      #region MemoryControlParameter

      /// <summary>
      /// Memory control groups a reset command (2284) with two state values, restore-files-pushed
      /// (1054) and master-data initialization (1053). The container receives them in the order
      /// reset, restore, master data, which is not ascending id order.
      /// </summary>
      public static IMemoryControlParameter GetMemoryControlParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var resetNandCommandIdParameter =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_12, 2284, _paramNames[ParameterId.RESET_NAND_COMMAND_ID], false, 1));

         var restoreFilesPushStatus =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1054, _paramNames[ParameterId.RESTORE_FILES_PUSHED_STATE], false, 2));
         
         var masterDataInitStatus = 
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_02, 1053, _paramNames[ParameterId.MASTERDATA_INITIALIZATION_STATE], false, 2));

         var memoryControlParamContainer = new MemoryControlParameterContainer(device, deviceConnection,
            resetNandCommandIdParameter, restoreFilesPushStatus, masterDataInitStatus);
         
         return memoryControlParamContainer;
      }
      
      #endregion
      
      #region CurrentControllerFarmInfoParameter
      /// <summary>
      /// Unlike the other factories, this one passes the connection to the container, to the
      /// parameter and to the parameter's descriptor, so all three receive the same connection
      /// object. The container it returns is listed only by GetExtendedParameterContainers.
      /// </summary>
      public static ICurrentControllerFarmInfoParameter GetCurrentControllerFarmInfoParameter(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         var currentFarmInfoParameter =
            new CurrentControllerFarmInfoParameter(deviceConnection, 
               new CurrentControllerFarmInfoParameterDescriptor(
                  1600, _paramNames[ParameterId.ACTIVE_FARM], deviceConnection));

         var currentFarmInfoParamContainer = new CurrentControllerFarmInfoParameterContainer(device, deviceConnection, currentFarmInfoParameter);
         return currentFarmInfoParamContainer;
      }

      /// <summary>
      /// Builds the container that sets the controller's active items, each with its own parameter
      /// and descriptor type. These are data container (1625), crop (1620), field (1622), truck
      /// (1624), bin (1626), offset (1648) and parent truck (1649). They are passed in that order,
      /// which is not ascending id order.
      /// </summary>
      public static ISetControllerFarmInfo GetSetCurrentControllerFarmInfoContainter(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         var setCurrentControllerActiveDataContainerInfo =
            new CurrentControllerActiveDataContainerInfoParameter(new CurrentControllerActiveDataContainerParameterDescriptor(1625, _paramNames[ParameterId.SET_ACTIVE_DATA_CONTAINER_INFO]));

         var setCurrentControllerActiveCropInfo =
            new CurrentControllerCropInfoParameter(new CurrentControllerCropParameterDescriptor(1620, _paramNames[ParameterId.SET_ACTIVE_CROP_INFO]));

         var setCurrentControllerActiveFieldInfo =
            new CurrentControllerFieldInfoParameter(new CurrentControllerFieldParameterDescriptor(1622, _paramNames[ParameterId.SET_ACTIVE_FIELD_INFO]));

         var setCurrentControllerActiveTruckInfo =
            new CurrentControllerTruckInfoParameter(new CurrentControllerTruckParameterDescriptor(1624, _paramNames[ParameterId.SET_ACTIVE_TRUCK_INFO]));
         
         var setCurrentControllerActiveBinInfo =
            new CurrentControllerBinInfoParameter(new CurrentControllerBinParameterDescriptor(1626, _paramNames[ParameterId.SET_ACTIVE_BIN_INFO]));
         
         var setCurrentControllerActiveOffsetInfo =
            new CurrentControllerOffsetInfoParameter(new CurrentControllerOffsetParameterDescriptor(1648, _paramNames[ParameterId.SET_ACTIVE_OFFSET_INFO]));

         var setCurrentControllerActiveParentTruckInfo =
            new CurrentControllerParentTruckInfoParameter(new CurrentControllerParentTruckParameterDescriptor(
               1649, _paramNames[ParameterId.SET_ACTIVE_PARENT_TRUCK_INFO]));

         var setCurrentControllerFarmInfoParamContainer = new SetControllerFarmInfoParameterContainer(device, deviceConnection,
            setCurrentControllerActiveDataContainerInfo, setCurrentControllerActiveCropInfo, setCurrentControllerActiveFieldInfo, 
            setCurrentControllerActiveTruckInfo, setCurrentControllerActiveBinInfo, setCurrentControllerActiveOffsetInfo, setCurrentControllerActiveParentTruckInfo);
         return setCurrentControllerFarmInfoParamContainer;
      }
      #endregion
      
      #region UnloadWeightChangeParameter
      /// <summary>
      /// Private, and called only once, at the start of GetParameterContainers, so that one
      /// instance is both listed and shared.
      /// </summary>
      private static IUnloadDetectedParameter GetUnloadDetectedParameter(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         // The UnloadDetectedParameter is created inline and handed straight to its container, so
         // no other reference to it exists in this class.
         var unloadDetectedParamContainer = new UnloadDetectedParameterContainer(device, deviceConnection,
            new UnloadDetectedParameter((new UnloadDetectedParameterDescriptor(1553, _paramNames[ParameterId.UNLOAD_DETECTED_VALUES]))));
         return unloadDetectedParamContainer;
      }
      
      /// <summary>
      /// Takes the already built unload-detected container as a dependency instead of creating one,
      /// so both containers use the same object. The weight change status parameter at 1552 sits
      /// next to 1553, which the unload-detected parameter uses.
      /// </summary>
      private static IUnloadWeightChangeParameter GetUnloadWeightChangeContainer(IFormsDevice device,
         IDeviceConnection deviceConnection, IUnloadDetectedParameter unloadDetectedParameterContainer)
      {

         // Both gate-close enable flags (1105, 1106) use TYPE_00 with a trailing 1, like block
         // confidence in the Merlin settings.
         var weightTargetGateCloseEnabled =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_00,
               1105, _paramNames[ParameterId.WEIGHT_TARGET_GATE_CLOSE_ENABLED], false, 1));
         
         var speedDeterminedGateCloseEnabled =
            new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_00,
               1106, _paramNames[ParameterId.SPEED_DETERMINED_GATE_CLOSE_ENABLED], false, 1));
         
         var unloadWeightChangeParameter =
            new UnloadWeightChangeParameter(new UnloadWeightChangeParameterDescriptor(1552, _paramNames[ParameterId.UNLOAD_WEIGHT_CHANGE_STATUS]));

         // Argument order is device, connection, the shared unload-detected container, the two
         // enable flags, then the status parameter.
         var unloadWeightChangeContainer = new UnloadWeightChangeParameterContainer(device, deviceConnection,
            unloadDetectedParameterContainer, weightTargetGateCloseEnabled, speedDeterminedGateCloseEnabled, unloadWeightChangeParameter);
         return unloadWeightChangeContainer;
      }
      #endregion

      #region SmartFilterResultParameter

      /// <summary>
      /// Single-parameter container for the smart filter result at identifier 2099.
      /// </summary>
      private static ISmartFilterResultParameter GetSmartFilterResultParameter(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         var smartFilterResultParameter =
            new SmartFilterResultParameter(new SmartFilterResultDescriptor(
               2099, _paramNames[ParameterId.SMART_FILTER_RESULT]));

         var smartFilterResultParamContainer = new SmartFilterResultParameterContainer(device, deviceConnection, smartFilterResultParameter);
         return smartFilterResultParamContainer;
      }
      #endregion

      #region WifiSettingsParameter

      /// <summary>
      /// The three Wi-Fi parameters take their names from string literals rather than _paramNames,
      /// so the name table has no effect on them. SSID (1154) and password (1155) are
      /// StringParameter, and the channel (1150) is a RefreshableNumericParameter. The container
      /// receives SSID, password, channel, which differs from the declaration order.
      /// </summary>
      private static IWifiParameter GetWifiParameterContainer(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         var wifiChannelParameter = new RefreshableNumericParameter(new NumericParameterDescriptor(
            ParameterType.TYPE_00, 1150, "WifiChannel", false, 2));
         var wifiSSIDParameter = new StringParameter(new StringParameterDescriptor(1154, "WifiSSID"));
         var wifiPasswordParameter = new StringParameter(new StringParameterDescriptor(1155, "WifiPassword"));

         var wifiParamContainer = new Wifi.WifiParameterContainer(device, deviceConnection, wifiSSIDParameter, wifiPasswordParameter, wifiChannelParameter);
         return wifiParamContainer;
      }

      #endregion

      #region EepromCrcDataParameter
      /// <summary>
      /// Wraps the EEPROM CRC data parameter, identifier 2002, in its own container.
      /// </summary>
      private static IEepromCrcDataParameter GetEepromCrcDataParameter(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         var eepromCrcDataParameter =
            new EepromCrcDataParameter(new EepromCrcDataParameterDescriptor(
                  2002, _paramNames[ParameterId.EEPROM_CRC_DATA]));

         var eepromCrcDataParamContainer = new EepromCrcDataParameterContainer(device, deviceConnection, eepromCrcDataParameter);
         return eepromCrcDataParamContainer;
      }
      #endregion

      #region ControllerFileCrcParameter
      /// <summary>
      /// Wraps the controller file CRC status parameter, identifier 2181, in its own container.
      /// </summary>
      private static IControllerFileCrcParameter GetControllerFileCrcParameter(IFormsDevice device,
         IDeviceConnection deviceConnection)
      {
         var controllerFileCrcParameter =
            new ControllerFileCrcParameter(new ControllerFileCrcParameterDescriptor(
               2181, _paramNames[ParameterId.CONTROLLER_FILE_CRC_STATUS]));

         var controllerFileCrcParamContainer = new ControllerFileCrcParameterContainer(device, deviceConnection, controllerFileCrcParameter);
         return controllerFileCrcParamContainer;
      }
      #endregion

      #region CartParameter
      /// <summary>
      /// The cart name (1701) and serial number (1702) are named with uppercase literals, not with
      /// the CartName and CartSerialNumber values in _paramNames. Editing those table entries does
      /// not change these parameters.
      /// </summary>
      private static ICartParameter GetCartParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var cartName =
            new StringParameter(new StringParameterDescriptor(1701, "CART_NAME"));
         var cartSerialNumber =
            new StringParameter(new StringParameterDescriptor(1702, "CART_SERIAL_NUMBER"));

         var cartParamContainer = new CartParameterContainer(device, deviceConnection, cartName, cartSerialNumber);
         return cartParamContainer;
      }
      #endregion

      /// <summary>
      /// Controller date and time uses identifier 60535, well outside the ranges the other
      /// factories use. Its descriptor takes only the id and name.
      /// </summary>
      private static IControllerDateTimeParameter GetControllerDateTimeParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var controllerDateTimeParameter =
            new ControllerDateTimeParameter(
               new ControllerDateTimeParameterDescriptor(60535, _paramNames[ParameterId.CONTROLLER_DATE_TIME]));

         var controllerDateTimeParamContainer = new ControllerDateTimeParameterContainer(device, deviceConnection, controllerDateTimeParameter);
         return controllerDateTimeParamContainer;
      }

      /// <summary>
      /// No parameter objects are built here; StoredParameterControl receives only the device and
      /// the connection. It is the one entry in GetParameterContainers that this class does not
      /// build from a descriptor.
      /// </summary>
      private static IStoredParameterControl GetStoredParameterControl(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         return new StoredParameterControl(device, deviceConnection);
      }

      /// <summary>
      /// Public factory for five logging flags, all TYPE_11 with a trailing 1, at ids 2157 to 2160
      /// and 2162. The gap at 2161 is the read-only auger X max duty cycle built in
      /// GetMachineSensorReadingParameter.
      /// </summary>
      public static ILoggingParameter GetLoggingParameter(IFormsDevice device, IDeviceConnection deviceConnection)
      {
         var genericLoggingParam = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11,
            2157, _paramNames[ParameterId.GENERIC_LOGGING], false, 1));
         var weightLoggingParam = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11,
            2158, _paramNames[ParameterId.WEIGHT_LOGGING], false, 1));
         var driveLoggingParam = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11,
            2159, _paramNames[ParameterId.DRIVE_LOGGING], false, 1));
         var augerLoggingParam = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11,
            2160, _paramNames[ParameterId.AUGER_LOGGING], false, 1));
         var loadLoggingParam = new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_11,
            2162, _paramNames[ParameterId.LOAD_LOGGING], false, 1));
         
         // The container takes the flags in declaration order: generic, weight, drive, auger,
         // load.
         var loggingParamContainer = new LoggingParameterContainer(device, deviceConnection, 
            genericLoggingParam, weightLoggingParam, driveLoggingParam, augerLoggingParam, loadLoggingParam);
         return loggingParamContainer;
      }
   }
}
