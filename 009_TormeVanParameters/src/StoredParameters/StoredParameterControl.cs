/*
 * Keeps a fixed table of 120 stored controller parameters (Ids 1001 to 1120) and converts between
 * their scaled values and the raw integer counts packed as bytes. Decoding reads a file as
 * consecutive 4-byte slots, gives each slot an Id by its position and scales the raw count by that
 * Id's table Resolution. Validation compares a decoded or edited parameter with the table entry of
 * the same Id. Sending reverses the scaling, rounds, clamps to the wire type's range and passes
 * the packed parameter to the inherited send event. All three paths look up this one table by Id.
 */
using Common.Tools;
using TormeVan.Common.Extensions;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TormeVan.Parameters.StoredParameters
{
    /// <summary>
    /// Decoding, validation and send conversion all read the same private table. The class keeps no
    /// other per-parameter state, so a parameter's behaviour here depends only on its table entry
    /// and the values the caller passes in.
    /// </summary>
    public class StoredParameterControl : ParameterContainer, IPollingParameterContainer, IStoredParameterControl
    {
        /// <summary>
        /// Built-in definitions, filled once by the constructor. Ids run from 1001 to 1120 in list
        /// order with no gaps. File decoding depends on that order, because the nth 4-byte slot of
        /// a file is given Id 1000 + n and then looked up here.
        /// </summary>
        private List< StoredParameter> StoredParameters;

        /// <summary>
        /// The table must be complete before any public method runs, since decoding, validation and
        /// sending all index it by Id.
        /// </summary>
        public StoredParameterControl(IFormsDevice device, IDeviceConnection deviceConnection)
            : base(device, deviceConnection, TormeVan.Parameters.Common.PollingPriority.None)
        {

            // In each entry, Value equals the raw count times Resolution, and MinValue, MaxValue
            // and DefaultValue are in the same scaled units. For example, Maximum Gate Angle has
            // Resolution 0.1 and MaxValue 360, which allows at most 3600 raw counts. Type selects
            // how many of a slot's 4 bytes are read and how they are interpreted. Float entries
            // travel as a signed 32-bit integer count, as the decode and send switches below show.
            // Several Ids are read-only placeholders named "Undefined" with Resolution 1.
            StoredParameters = new List<StoredParameter>
            {
                new StoredParameter{ Id = 1001, Name = "Software Version", Type = ParameterType.UInt32, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1002, Name = "JCA Serial Number", Type = ParameterType.UInt32, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1003, Name = "Minimum Spout X Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1004, Name = "Minimum Spout Z Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1005, Name = "Minimum Pivot Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1006, Name = "Minimum Gate Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1007, Name = "Maximum Gate Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false},
                new StoredParameter{ Id = 1008, Name = "Wheel Speed Pulses Per Revolution", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 1, MaxValue = 60000, DefaultValue = 10, ReadOnly = false},
                new StoredParameter{ Id = 1009, Name = "Wheel Radius", Type = ParameterType.UInt16, Unit = "cm", Resolution = 1, MinValue = 1, MaxValue = 1000, DefaultValue = 48, ReadOnly = false},
                new StoredParameter{ Id = 1010, Name = "PTO Shaft Pulses Per Revolution", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 1, MaxValue = 60000, DefaultValue = 3, ReadOnly = false},
                new StoredParameter{ Id = 1011, Name = "Auger Spout X-axis minimum solenoid current", Type = ParameterType.UInt16, Unit = "mA", Resolution = 1, MinValue = 1, MaxValue = 10000, DefaultValue = 100, ReadOnly = false},
                new StoredParameter{ Id = 1012, Name = "Auger Spout X-axis maximum solenoid current", Type = ParameterType.UInt16, Unit = "mA", Resolution = 1, MinValue = 1, MaxValue = 10000, DefaultValue = 900, ReadOnly = false},
                new StoredParameter{ Id = 1013, Name = "Auger Spout Z-axis minimum solenoid current", Type = ParameterType.UInt16, Unit = "mA", Resolution = 1, MinValue = 1, MaxValue = 10000, DefaultValue = 100, ReadOnly = false},
                new StoredParameter{ Id = 1014, Name = "Auger Spout Z-axis maximum solenoid current", Type = ParameterType.UInt16, Unit = "mA", Resolution = 1, MinValue = 1, MaxValue = 10000, DefaultValue = 900, ReadOnly = false},
                new StoredParameter{ Id = 1015, Name = "Minimum Valve Solenoid Current", Type = ParameterType.UInt16, Unit = "mA", Resolution = 1, MinValue = 1, MaxValue = 10000, DefaultValue = 20, ReadOnly = false},
                new StoredParameter{ Id = 1016, Name = "Joystick Message Timeout Period", Type = ParameterType.UInt16, Unit = "ms", Resolution = 1, MinValue = 0, MaxValue = 10000, DefaultValue = 500, ReadOnly = false},
                new StoredParameter{ Id = 1017, Name = "Powered Machine Hours", Type = ParameterType.UInt32, Unit = "hrs", Resolution = 0.1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1018, Name = "Minimum Fold Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1019, Name = "Maximum Fold Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false},
                new StoredParameter{ Id = 1020, Name = "Maximum Spout Z Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false},
                new StoredParameter{ Id = 1021, Name = "Weight Change Threshold", Type = ParameterType.UInt32, Unit = "kg", Resolution = 0.01, MinValue = 50, MaxValue = 4294967295, DefaultValue = 350, ReadOnly = false},
                new StoredParameter{ Id = 1022, Name = "Weight Change Detection Timeout", Type = ParameterType.UInt32, Unit = "ms", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 5000, ReadOnly = false},
                new StoredParameter{ Id = 1023, Name = "Auger Fold Limp-Home Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 35, ReadOnly = false},
                new StoredParameter{ Id = 1024, Name = "Auger Fold Movement Timeout", Type = ParameterType.UInt16, Unit = "s", Resolution = 0.001, MinValue = 0, MaxValue = 10, DefaultValue = 3, ReadOnly = false},
                new StoredParameter{ Id = 1025, Name = "Auger Gate Movement Timeout", Type = ParameterType.UInt16, Unit = "s", Resolution = 0.001, MinValue = 0, MaxValue = 10, DefaultValue = 5, ReadOnly = false},
                new StoredParameter{ Id = 1026, Name = "Machine Travel Hours", Type = ParameterType.UInt32, Unit = "hrs", Resolution = 0.1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1027, Name = "Auger Operating Hours", Type = ParameterType.UInt32, Unit = "hrs", Resolution = 0.1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1028, Name = "Manual Unload Control", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 6, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1029, Name = "Block Unload Confidence", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 100, DefaultValue = 11, ReadOnly = false},
                new StoredParameter{ Id = 1030, Name = "Auger Gate Max Duty Cycle", Type = ParameterType.UInt32, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 100, ReadOnly = false},
                new StoredParameter{ Id = 1031, Name = "Auger Pivot Max Duty Cycle", Type = ParameterType.UInt32, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 100, ReadOnly = false},
                new StoredParameter{ Id = 1032, Name = "Controller 1 Max Weight", Type = ParameterType.UInt16, Unit = "kg", Resolution = 1, MinValue = 0, MaxValue = 65535, DefaultValue = 30000, ReadOnly = false},
                new StoredParameter{ Id = 1033, Name = "Controller 1 Excitation Voltage", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 2, DefaultValue = 2, ReadOnly = false},
                new StoredParameter{ Id = 1034, Name = "Controller 1 Load Cell sensitivity", Type = ParameterType.Float, Unit = "mv/v", Resolution = 0.01, MinValue = 0, MaxValue = 100, DefaultValue = 2, ReadOnly = false},
                new StoredParameter{ Id = 1035, Name = "Maximum Gate Position", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 100, ReadOnly = false},
                new StoredParameter{ Id = 1036, Name = "Minimum Pivot Down Position", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1037, Name = "Auger Pivot Movement Timeout", Type = ParameterType.UInt16, Unit = "s", Resolution = 0.001, MinValue = 0, MaxValue = 10, DefaultValue = 5, ReadOnly = false},
                new StoredParameter{ Id = 1038, Name = "Auger Pivot Movement Threshold", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 5, ReadOnly = false},
                new StoredParameter{ Id = 1039, Name = "Controller 2 Max Weight", Type = ParameterType.UInt16, Unit = "kg", Resolution = 1, MinValue = 0, MaxValue = 65535, DefaultValue = 30000, ReadOnly = false},
                new StoredParameter{ Id = 1040, Name = "Controller 2 Excitation Voltage", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 2, DefaultValue = 2, ReadOnly = false},
                new StoredParameter{ Id = 1041, Name = "Controller 2 Load Cell sensitivity", Type = ParameterType.Float, Unit = "mv/v", Resolution = 0.01, MinValue = 0, MaxValue = 100, DefaultValue = 2, ReadOnly = false},
                new StoredParameter{ Id = 1042, Name = "Fold Minimum Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 30, ReadOnly = false},
                new StoredParameter{ Id = 1043, Name = "Fold Maximum Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 100, ReadOnly = false},
                new StoredParameter{ Id = 1044, Name = "Data Logger Enabled Flags", Type = ParameterType.UInt8, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 255, DefaultValue = 14, ReadOnly = false},
                new StoredParameter{ Id = 1045, Name = "Generic Log Period", Type = ParameterType.UInt32, Unit = "ms", Resolution = 1, MinValue = 200, MaxValue = 4294967295, DefaultValue = 200, ReadOnly = false},
                new StoredParameter{ Id = 1046, Name = "Automatic Controls Disabled", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 1, ReadOnly = false},
                new StoredParameter{ Id = 1047, Name = "Fold PID Control Disable", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1048, Name = "Joystick Double Press Interval", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1000, DefaultValue = 500, ReadOnly = false},
                new StoredParameter{ Id = 1049, Name = "PID KP", Type = ParameterType.Float, Unit = "", Resolution = 0.01, MinValue = 0, MaxValue = 2147483647, DefaultValue = 4, ReadOnly = false},
                new StoredParameter{ Id = 1050, Name = "PID KI", Type = ParameterType.Float, Unit = "", Resolution = 0.01, MinValue = 0, MaxValue = 2147483647, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1051, Name = "PID KD", Type = ParameterType.Float, Unit = "", Resolution = 0.01, MinValue = 0, MaxValue = 2147483647, DefaultValue = 0.7, ReadOnly = false},
                new StoredParameter{ Id = 1052, Name = "Tuning Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 40, ReadOnly = false},
                new StoredParameter{ Id = 1053, Name = "Master Data State", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1054, Name = "Restore State", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 3, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1055, Name = "Automatic Pivot with fold/unfold", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 1, ReadOnly = false},
                new StoredParameter{ Id = 1056, Name = "Pivot Home Position", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 35, ReadOnly = false},
                new StoredParameter{ Id = 1057, Name = "Pivot Position Tolerance", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 1000, DefaultValue = 2, ReadOnly = false},
                new StoredParameter{ Id = 1058, Name = "PTO Minimum Detection Frequency", Type = ParameterType.UInt16, Unit = "Hz", Resolution = 0.1, MinValue = 0, MaxValue = 65535, DefaultValue = 0.1, ReadOnly = false},
                new StoredParameter{ Id = 1059, Name = "Steering Mode", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 2, DefaultValue = 0, ReadOnly = false},
                new StoredParameter{ Id = 1060, Name = "Auger Fold Movement Threshold", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 5, ReadOnly = false},
                new StoredParameter{ Id = 1061, Name = "Auger Gate Movement Threshold", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 15, ReadOnly = false },
                new StoredParameter{ Id = 1062, Name = "Reverse Auger Fold Sensor", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1063, Name = "Reverse Auger Gate Sensor", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1064, Name = "Reverse Auger Pivot Sensor", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1065, Name = "Reverse Auger SpoutX Sensor", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1066, Name = "Reverse Auger SpoutZ Sensor", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1067, Name = "Axle to hitch ratio", Type = ParameterType.UInt16, Unit = "", Resolution = 0.01, MinValue = 0, MaxValue = 100, DefaultValue = 95, ReadOnly = false },
                new StoredParameter{ Id = 1068, Name = "Spout Active Auger Fold Position", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 85, ReadOnly = false },
                new StoredParameter{ Id = 1069, Name = "Spout X Stored Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 180, ReadOnly = false },
                new StoredParameter{ Id = 1070, Name = "Spout Z Stored Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 180, ReadOnly = false },
                new StoredParameter{ Id = 1071, Name = "Mobile App Timeout", Type = ParameterType.UInt32, Unit = "ms", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 3000, ReadOnly = false },
                new StoredParameter{ Id = 1072, Name = "End Unload Rate", Type = ParameterType.UInt16, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 10000, DefaultValue = 5000, ReadOnly = false },
                new StoredParameter{ Id = 1073, Name = "Odometer Reading", Type = ParameterType.UInt32, Unit = "km", Resolution = 0.1, MinValue = 0, MaxValue = 10000, DefaultValue = 0, ReadOnly = true },
                new StoredParameter{ Id = 1074, Name = "Weight Log Period", Type = ParameterType.UInt32, Unit = "ms", Resolution = 1, MinValue = 1, MaxValue = 4294967295, DefaultValue = 1000, ReadOnly = false },
                new StoredParameter{ Id = 1075, Name = "PTO State Change Timeout", Type = ParameterType.UInt16, Unit = "ms", Resolution = 1, MinValue = 100, MaxValue = 65535, DefaultValue = 1000, ReadOnly = false },
                new StoredParameter{ Id = 1076, Name = "Loadcells Reversed", Type = ParameterType.UInt16, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 31, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1077, Name = "Maximum Cart Weight", Type = ParameterType.UInt32, Unit = "kg", Resolution = 0.01, MinValue = 0, MaxValue = 4294967295, DefaultValue = 30000, ReadOnly = false },
                new StoredParameter{ Id = 1078, Name = "Auger Fold Angle Conversion Constant", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1079, Name = "Auger Spout X Conversion Constant", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1080, Name = "Auger Spout Z Angle Conversion Constant", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1081, Name = "Auger Pivot Angle Conversion Constant", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1082, Name = "Auger Gate Angle Conversion Constant", Type = ParameterType.UInt16, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1083, Name = "Maximum Pivot Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1084, Name = "Spout X Stored Position Tolerance", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1085, Name = "Spout Z Stored Position Tolerance", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 5, ReadOnly = false },
                new StoredParameter{ Id = 1086, Name = "Maximum Spout X Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1087, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1088, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1089, Name = "Hard Stop Minimum Spout Z Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1090, Name = "Hard Stop Maximum Spout Z Angle", Type = ParameterType.UInt16, Unit = "°", Resolution = 0.1, MinValue = 0, MaxValue = 360, DefaultValue = 360, ReadOnly = false },
                new StoredParameter{ Id = 1091, Name = "Auger Spout Position Control Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = 0.1, MinValue = 0, MaxValue = 100, DefaultValue = 60, ReadOnly = false },
                new StoredParameter{ Id = 1092, Name = "New Wheel Speed Frequency Percentage", Type = ParameterType.UInt16, Unit = "%", Resolution = 1, MinValue = 0, MaxValue = 100, DefaultValue = 75, ReadOnly = false },
                new StoredParameter{ Id = 1093, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1094, Name = "Certified Weight", Type = ParameterType.UInt32, Unit = "kg", Resolution = 0.001, MinValue = 0, MaxValue = 4294967295, DefaultValue = 1, ReadOnly = false },
                new StoredParameter{ Id = 1095, Name = "PTO Turn OFF Speed", Type = ParameterType.UInt16, Unit = "RPM", Resolution = 0.1, MinValue = 10, MaxValue = 65535, DefaultValue = 300, ReadOnly = false },
                new StoredParameter{ Id = 1096, Name = "Uncertified Weight", Type = ParameterType.UInt32, Unit = "kg", Resolution = 0.001, MinValue = 0, MaxValue = 4294967295, DefaultValue = 1, ReadOnly = false },
                new StoredParameter{ Id = 1097, Name = "Calibration Factor", Type = ParameterType.UInt32, Unit = "", Resolution = 0.000000001, MinValue = 0.1, MaxValue = 2, DefaultValue = 1, ReadOnly = false },
                new StoredParameter{ Id = 1098, Name = "PTO Turn ON Speed", Type = ParameterType.UInt16, Unit = "RPM", Resolution = 0.1, MinValue = 100, MaxValue = 65535, DefaultValue = 350, ReadOnly = false },
                new StoredParameter{ Id = 1099, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1100, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true},
                new StoredParameter{ Id = 1101, Name = "Hitch Weight Overloaded Back", Type = ParameterType.Float, Unit = "kg", Resolution = 0.001, MinValue = -2147483648, MaxValue = 2147483647, DefaultValue = -2000, ReadOnly = false },
                new StoredParameter{ Id = 1102, Name = "Hitch Weight Overloaded Front", Type = ParameterType.Float, Unit = "kg", Resolution = 0.001, MinValue = -2147483648, MaxValue = 2147483647, DefaultValue = 2000, ReadOnly = false },
                new StoredParameter{ Id = 1103, Name = "Wheel Direction EMA Alpha", Type = ParameterType.Float, Unit = "Undefined", Resolution = 0.001, MinValue = 0, MaxValue = 1000, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1104, Name = "Residual Weight Max", Type = ParameterType.UInt32, Unit = "kg", Resolution = 0.001, MinValue = 0, MaxValue = 4294967295, DefaultValue = 2300, ReadOnly = false },
                new StoredParameter{ Id = 1105, Name = "Weight Target Auto Gate Close", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1106, Name = "Speed Determined Auto Gate Close", Type = ParameterType.Bool, Unit = "", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1107, Name = "Minimum Gate Close Wheel Speed", Type = ParameterType.UInt16, Unit = "km/h", Resolution = .1, MinValue = 0, MaxValue = 100, DefaultValue = 8, ReadOnly = false },
                new StoredParameter{ Id = 1108, Name = "Joystick X Duty Cycle Multiplier", Type = ParameterType.UInt16, Unit = "%", Resolution = 1, MinValue = 0, MaxValue = 100, DefaultValue = 100, ReadOnly = false },
                new StoredParameter{ Id = 1109, Name = "Auger Seal Buffer", Type = ParameterType.UInt16, Unit = "°", Resolution = .1, MinValue = 0, MaxValue = 15, DefaultValue = 5, ReadOnly = false },
                new StoredParameter{ Id = 1110, Name = "Auger Fold Seal Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = .1, MinValue = 0, MaxValue = 100, DefaultValue = 30, ReadOnly = false },
                new StoredParameter{ Id = 1111, Name = "Auger Unfold Seal Duty Cycle", Type = ParameterType.UInt16, Unit = "%", Resolution = .1, MinValue = 0, MaxValue = 100, DefaultValue = 30, ReadOnly = false },
                new StoredParameter{ Id = 1112, Name = "Joystick Z Duty Cycle Multiplier", Type = ParameterType.UInt16, Unit = "%", Resolution = 1, MinValue = 0, MaxValue = 100, DefaultValue = 100, ReadOnly = false },
                new StoredParameter{ Id = 1113, Name = "Cart Unloading Reset Weight Threshold", Type = ParameterType.UInt32, Unit = "kg", Resolution = 0.001, MinValue = 0, MaxValue = 10000, DefaultValue = 2000, ReadOnly = false },
                new StoredParameter{ Id = 1114, Name = "Digital Display Unit", Type = ParameterType.UInt32, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 4, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1115, Name = "Digital Display Rounding", Type = ParameterType.UInt32, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 100, DefaultValue = 10, ReadOnly = false },
                new StoredParameter{ Id = 1116, Name = "Auto Lock Threshold", Type = ParameterType.UInt32, Unit = "km/h", Resolution = .1, MinValue = 5, MaxValue = 50, DefaultValue = 23.5, ReadOnly = false },
                new StoredParameter{ Id = 1117, Name = "EMA ALPHA", Type = ParameterType.Float, Unit = "a*1000", Resolution = 1, MinValue = 0, MaxValue = 1000, DefaultValue = 400, ReadOnly = false },
                new StoredParameter{ Id = 1118, Name = "Zero Point Value", Type = ParameterType.Float, Unit = "kg", Resolution = 1, MinValue = 0, MaxValue = 2147483647, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1119, Name = "Display Type", Type = ParameterType.UInt8, Unit = "Enum", Resolution = 1, MinValue = 0, MaxValue = 1, DefaultValue = 0, ReadOnly = false },
                new StoredParameter{ Id = 1120, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true}
            };
            // Tags this container as the stored-parameter set through the inherited ContainerType
            // property.
            ContainerType = ContainerId.StoredParameters;
            RequestUpdate = false;
        }

        /// <summary>
        /// This is the single exit point for outgoing parameters. ConvertParameterToSend calls it
        /// once per packed NumericParameter, and it forwards that parameter unchanged to the
        /// inherited FireParameterReadyToSendEvent.
        /// </summary>
        public void SendStoredParameter(ControllerParameter param)
        {
            FireParameterReadyToSendEvent(param);
        }

        /// <summary>
        /// Reads the stream from its current position to its end. Every 4 bytes form one parameter
        /// slot, and slot position alone decides the Id; the file holds no Ids. For example, a
        /// 48-byte file yields slots 1 to 12, with Ids 1001 to 1012. Each slot is decoded against
        /// the table, and the results are returned in file order. The stream is not closed or
        /// rewound here.
        /// </summary>
        public IList<StoredParameter> DeserilizeStoredParametersFile(FileStream fs)
        {
            IList<StoredParameter> storedParameters = new List<StoredParameter>();
            // One 4-byte buffer is reused for every slot, so each Read overwrites the bytes
            // decoded on the previous pass.
            byte[] bytes = new byte[4];

            // Starts one below the first table Id, so the pre-increment in the loop gives the
            // first slot Id 1001.
            uint param_id = 1000;

            StoredParameter param;
            // The loop stops when Read returns 0 at the end of the stream. Each pass consumes one
            // slot of up to 4 bytes, and the count of passes is the count of slots.
            while (fs.Read(bytes, 0, bytes.Length) > 0)
            {
                // Advances the Id before decoding. For example, the fifth pass produces 1005. Past
                // slot 120 the Ids go beyond the table and receive the placeholder built in
                // StoredParameterConversion.
                param_id = ++param_id;
                // The converter receives the whole 4-byte buffer. Narrow types read only its
                // leading bytes.
                param = StoredParameterConversion(param_id, bytes);
                // Entries with Id 0 are dropped. Id 0 marks the "Null" result that
                // StoredParameterConversion starts from.
                if (param.Id > 0)
                {
                    storedParameters.Add(param);
                }
            }

            // The list may be shorter than the number of slots when entries are dropped. Its order
            // still follows the file.
            return storedParameters;
        }
        /// <summary>
        /// Turns one 4-byte slot into a StoredParameter. It looks up the Id in the table, decodes
        /// the bytes according to the table's Type and sets Value to the raw count times
        /// Resolution. Ids missing from the table get a read-only UInt32 placeholder instead.
        /// String and unrecognised types return null.
        /// </summary>
        private StoredParameter StoredParameterConversion(uint param_id, byte[] param)
        {
            // Initial result, with Id 0 and Name "Null". Each branch below replaces it, either
            // with a table entry, a placeholder or null.
            StoredParameter convertedParam = new StoredParameter { Id = 0, Name = "Null" };

            // Exists and FindIndex each scan the table, so the table entry is found by Id match,
            // not by offset from 1001.
            if(StoredParameters.Exists(x => x.Id == param_id))
            {
                int index = StoredParameters.FindIndex(x => x.Id == param_id);
                convertedParam = StoredParameters[index];

                // Switches on the table's Type for this Id. The bytes carry no type information,
                // so a table entry with the wrong Type misreads the slot.
                switch (convertedParam.Type)
                {
                    case ParameterType.Bool:
                        // ToBoolean looks only at byte 0 and gives true for any nonzero value, so
                        // 0x02 and 0x01 both decode as Value 1. Resolution is not applied.
                        bool boolData = System.BitConverter.ToBoolean(param, 0);
                        convertedParam.Value = boolData == true ? 1 : 0;
                        break;
                    case ParameterType.Int8:
                        // Casting byte 0 to sbyte reads it as two's complement. For example, 0xFE
                        // becomes -2, and with Resolution 0.5 Value would be -1.0.
                        double Int8 = System.Convert.ToDouble((sbyte)param[0]);
                        convertedParam.Value = ( Int8 * convertedParam.Resolution);
                        break;
                    case ParameterType.UInt8:
                        // Only byte 0 is used and the other three are ignored. For Manual Unload
                        // Control (Resolution 1), a slot starting 0x03 gives Value 3.
                        double UInt8 = System.Convert.ToDouble(param[0]);
                        convertedParam.Value = (UInt8 * convertedParam.Resolution);
                        break;
                    case ParameterType.Int16:
                        // Reads a signed count from bytes 0 and 1 in the host byte order that
                        // BitConverter uses.
                        double Int16 = System.BitConverter.ToInt16(param, 0);
                        convertedParam.Value = (Int16 * convertedParam.Resolution);
                        break;
                    case ParameterType.UInt16:
                        // Reads bytes 0 and 1 as an unsigned count. For example, Minimum Gate
                        // Angle with bytes 0x84 0x03 on a little-endian host gives 900 counts, and
                        // 900 × 0.1 gives Value 90.0.
                        double UInt16 = System.BitConverter.ToUInt16(param, 0);
                        convertedParam.Value = (UInt16 * convertedParam.Resolution);
                        break;
                    case ParameterType.Float:
                        // Float parameters are decoded as a signed 32-bit integer count, not as
                        // IEEE floating-point bits. For example, PID KD stored as 70 gives 70 ×
                        // 0.01 = 0.7, and Hitch Weight Overloaded Back stored as -2000000 gives
                        // -2000000 × 0.001 = -2000.
                        double Int32 = System.BitConverter.ToInt32(param, 0);
                        convertedParam.Value = (Int32 * convertedParam.Resolution);
                        break;
                    case ParameterType.UInt32:
                        // Reads all 4 bytes as an unsigned count. For example, Auto Lock Threshold
                        // stored as 235 gives 235 × 0.1 = 23.5.
                        double UInt32 = System.BitConverter.ToUInt32(param, 0);
                        convertedParam.Value = (UInt32 * convertedParam.Resolution);
                        break;
                    case ParameterType.String:
                        // String parameters are not decoded from a 4-byte slot, and the method
                        // returns null for them.
                        convertedParam = null;
                        break;
                    case ParameterType.Undefined:
                        // An Undefined type keeps the raw unsigned count as Value, with no
                        // Resolution scaling.
                        double undefined = System.BitConverter.ToUInt32(param, 0);
                        convertedParam.Value = undefined;
                        break;
                    default:
                        // Any other Type value also makes the method return null.
                        convertedParam = null;
                        break;
                }                    
            } 
            else
            {
                // Used for Ids missing from the table, for example 1121 from a 121st slot. The
                // result is a read-only UInt32 entry with Resolution 1. No bytes from the slot are
                // decoded into its Value.
                convertedParam = new StoredParameter { Id = param_id, Name = "Undefined", Type = ParameterType.UInt32, Unit = "Undefined", Resolution = 1, MinValue = 0, MaxValue = 4294967295, DefaultValue = 0, ReadOnly = true };
               
            }
            return convertedParam;
        }
        /// <summary>
        /// Checks a parameter against the table entry with the same Id. Item1 is false when any of
        /// Name, Type, Unit, Resolution, MinValue, MaxValue or ReadOnly differ. Item2 is false when
        /// the checked value falls outside the table's Min/Max range. Item3 lists each metadata
        /// difference and is empty when all of them match. DefaultValue is never compared as
        /// metadata. The validateDefault flag only chooses whether DefaultValue or Value is
        /// range-checked.
        /// </summary>
        public Tuple<bool,bool,string> ValidateParameterValue(StoredParameter storedParameter,  bool validateDefault)
        {
            // Both flags start true and only ever switch to false, so one failing check is enough
            // to decide the result.
            bool ParameterMetaDataMatch = true;
            
            bool ValueParameterInRange = true;
            string error = "";

            // The Id must exist in the table. Otherwise FindIndex returns -1, and the indexers
            // below throw ArgumentOutOfRangeException.
            int index = StoredParameters.FindIndex(x => x.Id == storedParameter.Id);
            
            // Each metadata mismatch appends a line in the form "\nField:
            // tableValue,incomingValue". For example, a unit difference adds "\nUnit: %,°". All
            // the checks run, so every mismatch is reported and not just the first.
            if (StoredParameters[index].Name != storedParameter.Name)
            {
                error = error + "\nName: " + StoredParameters[index].Name + "," + storedParameter.Name;
                ParameterMetaDataMatch = false;
            }
            if (StoredParameters[index].Type != storedParameter.Type)
            {
                error = error + $"\nType: {StoredParameters[index].Type},{storedParameter.Type}";
                ParameterMetaDataMatch = false;
            }
            if (StoredParameters[index].Unit != storedParameter.Unit)
            {
                error = error + "\nUnit: " + StoredParameters[index].Unit + "," + storedParameter.Unit;
                ParameterMetaDataMatch = false;
            }
            // Resolution, MinValue and MaxValue are compared as exact doubles. A value such as 0.1
            // read back as 0.10000001 counts as a mismatch.
            if (StoredParameters[index].Resolution != storedParameter.Resolution )
            {
                error = error + $"\nResolution: {StoredParameters[index].Resolution},{storedParameter.Resolution}";
                ParameterMetaDataMatch = false;
            }
            if (StoredParameters[index].MinValue != storedParameter.MinValue  )
            {
                error = error + $"\nMin Value: {StoredParameters[index].MinValue},{storedParameter.MinValue}";
                ParameterMetaDataMatch = false;
            }
            if (StoredParameters[index].MaxValue != storedParameter.MaxValue)
            {
                error = error + $"\nMax Value: {StoredParameters[index].MaxValue},{storedParameter.MaxValue}";
                ParameterMetaDataMatch = false;
            }
            if (StoredParameters[index].ReadOnly != storedParameter.ReadOnly)
            {
                error = error + $"\nRead Only: {StoredParameters[index].ReadOnly},{storedParameter.ReadOnly}";
                ParameterMetaDataMatch = false;
            }
            // This branch range-checks Value and leaves DefaultValue unchecked.
            if(!validateDefault)
            {
                // Compares raw counts. The incoming Value is divided by its own Resolution, and
                // the bounds are divided by the table's Resolution. For example, Wheel Radius
                // (Resolution 1, range 1 to 1000) with Value 1200 gives 1200 > 1000, so it is out
                // of range. The bounds are inclusive, so a value exactly at MaxValue passes. A
                // range failure does not add text to the error string.
                if ((storedParameter.Value / storedParameter.Resolution) > (StoredParameters[index].MaxValue / StoredParameters[index].Resolution) || (storedParameter.Value / storedParameter.Resolution) < StoredParameters[index].MinValue / StoredParameters[index].Resolution)
                {
                    ValueParameterInRange = false;
                }
            }
            if (validateDefault)
            {
                // This branch checks DefaultValue the same way. For example, Certified Weight with
                // DefaultValue 1 and Resolution 0.001 gives 1000 counts, which lies inside the
                // table range of 0 to 4294967295 ÷ 0.001.
                if ((storedParameter.DefaultValue / storedParameter.Resolution) > StoredParameters[index].MaxValue / StoredParameters[index].Resolution || (storedParameter.DefaultValue / storedParameter.Resolution) < StoredParameters[index].MinValue / StoredParameters[index].Resolution)
                {
                    ValueParameterInRange = false;
                }
            }


            // The tuple order is metadata match, in range, error text. Callers read the items by
            // position.
            return new(ParameterMetaDataMatch, ValueParameterInRange, error );
        }
        /// <summary>
        /// Packs either DefaultValue or Value for sending. The value is divided by Resolution,
        /// rounded to a whole count and clamped to the range of the parameter's own Type. The count
        /// is then packed into the byte width that the descriptor declares and passed to
        /// SendStoredParameter. String and unrecognised types send nothing. This method reverses
        /// the scaling done by StoredParameterConversion.
        /// </summary>
        public void ConvertParameterToSend(StoredParameter parameter, bool convertDefault)
        {
            double oldData;
            if (convertDefault)
            {
                // Math.Round defaults to banker's rounding, so a quotient of 2.5 becomes 2 and 3.5
                // becomes 4. Rounding also keeps a quotient such as 899.9999… from being truncated
                // to 899 by the integer casts below.
                oldData = Math.Round( parameter.DefaultValue / parameter.Resolution);
                
            }
            else
            {
                // Same conversion applied to Value. For example, Auto Lock Threshold 23.5 with
                // Resolution 0.1 rounds to 235 counts.
                oldData = Math.Round( parameter.Value / parameter.Resolution );
                
            }

            // Switches on the Type of the parameter passed in, not the table's Type, so the
            // caller's object decides the wire format.
            switch (parameter.Type)
            {
                case ParameterType.UInt32:
                    // The descriptor takes the type, Id, name, a boolean and a byte count. In this
                    // switch the boolean is true only for Int8, Int16 and Float, and the byte
                    // count always matches the number of bytes passed to SetValue.
                    RenviRio.Protocol.NumericParameter _UInt32 = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.UInt32, parameter.Id, parameter.Name, false, 4));
                    // Clamping before the cast keeps out-of-range counts at the limits. A count of
                    // -5 becomes 0, and 5e9 becomes 4294967295.
                    uint UInt32 = (uint)oldData.Clamp(0, 4294967295);
                    _UInt32.SetValue(System.BitConverter.GetBytes(UInt32));
                    SendStoredParameter(_UInt32);
                    break;
                case ParameterType.Bool:
                    RenviRio.Protocol.NumericParameter _Bool = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.Bool, parameter.Id, parameter.Name, false, 1));
                    // Any nonzero rounded count becomes true. GetBytes(bool) yields a single byte,
                    // which matches the declared size of 1.
                    bool Bool = oldData != 0 ? true : false;
                    _Bool.SetValue(System.BitConverter.GetBytes(Bool));
                    SendStoredParameter(_Bool);
                    break;
                case ParameterType.Int8:
                    RenviRio.Protocol.NumericParameter _Int8 = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.Int8, parameter.Id, parameter.Name, true, 1));
                    // Clamps to the sbyte range. The cast to byte below keeps the two's-complement
                    // bit pattern, so -2 is sent as 0xFE, which the decoder reads back as -2.
                    sbyte Int8 = (sbyte)oldData.Clamp(-128F, 127F);
                    // Sent as the single raw byte the descriptor declares.
                    _Int8.SetValue(new byte[] { (byte)Int8 });
                    SendStoredParameter(_Int8);
                    break;
                case ParameterType.UInt8:
                    RenviRio.Protocol.NumericParameter _UInt8 = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.UInt8, parameter.Id, parameter.Name, false, 1));
                    // Counts above 255 are clamped. For example, 300 becomes 255.
                    byte UInt8 = (byte)oldData.Clamp(0, 255);
                    // Sent as the single raw byte the descriptor declares.
                    _UInt8.SetValue(new byte[] { UInt8 });
                    SendStoredParameter(_UInt8);
                    break;
                case ParameterType.Int16:
                    RenviRio.Protocol.NumericParameter _Int16 = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.Int16, parameter.Id, parameter.Name, true, 2));
                    // Clamps to the short range before packing 2 bytes in host byte order.
                    short Int16 = (short)oldData.Clamp(-32768, 32767);
                    _Int16.SetValue(System.BitConverter.GetBytes(Int16));
                    SendStoredParameter(_Int16);
                    break;
                case ParameterType.UInt16:
                    
                    RenviRio.Protocol.NumericParameter _UInt16 = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.UInt16, parameter.Id, parameter.Name, false, 2));
                    // For example, Minimum Gate Angle 90.0 with Resolution 0.1 gives 900 counts,
                    // which pack on a little-endian host as 0x84 0x03.
                    ushort UInt16 = (ushort)oldData.Clamp(0, 65535);
                    _UInt16.SetValue(System.BitConverter.GetBytes(UInt16));
                    SendStoredParameter(_UInt16);
                    break;
                case ParameterType.Float:
                    RenviRio.Protocol.NumericParameter _Float = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.Float, parameter.Id, parameter.Name, true, 4));
                    // Float parameters go out as a signed 32-bit integer count, matching how the
                    // decoder reads them. For example, Hitch Weight Overloaded Back -2000 with
                    // Resolution 0.001 becomes -2000000 and is packed as 4 bytes.
                    int Int32 = (int)oldData.Clamp(-2147483648, 2147483647);
                    _Float.SetValue(System.BitConverter.GetBytes(Int32));
                    SendStoredParameter(_Float);
                    break;
                case ParameterType.String:
                    // Nothing is built or sent for String parameters, and the method returns
                    // without raising the event.
                    break;
                case ParameterType.Undefined:
                    RenviRio.Protocol.NumericParameter _Undefined = new RenviRio.Protocol.NumericParameter(new NumericParameterDescriptor(ParameterType.Undefined, parameter.Id, parameter.Name, false, 4));
                    // An Undefined type is packed exactly like UInt32, as a 4-byte unsigned count
                    // clamped to 0 to 4294967295.
                    uint Undefined = (uint)oldData.Clamp(0, 4294967295);
                    _Undefined.SetValue(System.BitConverter.GetBytes(Undefined));
                    SendStoredParameter(_Undefined);
                    break;
                // Types not listed here send nothing.
                default:    
                    break;    
            }

        }
    }
}
