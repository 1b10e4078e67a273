/*
 * Converts between the double values shown in the UI and the scaled integers exchanged with the
 * controller, and rounds display values to a fixed number of decimals. Each RoundDouble method
 * multiplies by its scale, rounds, bounds the result with the target type's minimum and maximum
 * through Clamp, and then casts. The matching Unscale method divides by the same scale, so values
 * can be compared after a round trip. The density and volume helpers read the global
 * UnitSettings.Current, so their result depends on the unit selected at the moment they are
 * called.
 */
using System;
using TormeVan.Common.Extensions;
using System.Linq;
using Microsoft.Maui.Graphics;
using TormeVan.Common.Enums;


namespace TormeVan.Common
{
    public static class ControllerValueFormatter
    {
        // for COMPARISON - CONVERT DOUBLE UI VALUE TO RAW UInt values sent to or from CCU

        public static double RoundDoubleTo1000ths(double doubleValue)
        {
            return Math.Round(doubleValue, 3);
        }

        /// <summary>
        /// Math.Round defaults to round-half-to-even, so 12.34 becomes 123, and 0.25 (2.5 after
        /// scaling) becomes 2, not 3.
        /// </summary>
        public static uint RoundDoubleToUInt10ths(double doubleValue)
        {
            return (uint)Math.Round(doubleValue * 10.0).Clamp(uint.MinValue, uint.MaxValue);
        }

        public static ushort RoundDoubleToUShort10ths(double doubleValue)
        {
            return (ushort)Math.Round(doubleValue * 10.0).Clamp(ushort.MinValue, ushort.MaxValue);
        }

        /// <summary>
        /// Signed variant for values that can be negative: -12.3 becomes -123, and
        /// UnscaleShort10ths(-123) gives -12.3 back.
        /// </summary>
        public static short RoundDoubleToShort10ths(double doubleValue)
        {
            return (short)Math.Round(doubleValue * 10.0).Clamp(short.MinValue, short.MaxValue);
        }
       
        public static ulong RoundDoubleToUlong1000ths(double doubleValue)
        {
            return (ulong)Math.Round(doubleValue * 1000.0).Clamp(ulong.MinValue, ulong.MaxValue);
        }

        public static long RoundDoubleToLong1000ths(double doubleValue)
        {
            return (long)Math.Round(doubleValue * 1000.0).Clamp(long.MinValue, long.MaxValue);
        }

        /// <summary>
        /// Keeps four decimal places: 1.23456 scales to 12345.6 and rounds to 12346.
        /// </summary>
        public static int RoundDoubleToInt10000ths(double doubleValue)
        {
            return (int)Math.Round(doubleValue * 10000.0).Clamp(int.MinValue, int.MaxValue);
        }

        public static double UnscaleUint10ths(uint uint10ths)
        {
            return uint10ths / 10.0;
        }

        public static double UnscaleInt10ths(int int10ths)
        {
            return int10ths / 10.0;
        }

        public static double UnscaleUShort10ths(ushort ushort10ths)
        {
            return ushort10ths / 10.0;
        }

        public static double UnscaleShort10ths(short short10ths)
        {
            return short10ths / 10.0;
        }

        /// <summary>
        /// Takes a uint counted in billionths: 1,500,000,000 gives 1.5.
        /// </summary>
        public static double UnscaleLongCalibrationValue(uint calibrationValue)
        {
            return calibrationValue / 1000000000.0;
        }

        /// <summary>
        /// Divides by 10^16, so 453,000,000,000,000,000 gives 45.3; a long holds up to about 9.22 ×
        /// 10^18, which limits the result to about ±922.
        /// </summary>
        public static double UnscaleLongCoordinateValue(long coordinate)
        {
            return coordinate / 10000000000000000.0;
        }

        public static double UnscaleUlong1000ths(ulong ulong1000ths)
        {
            return ulong1000ths / 1000.0;
        }

        public static double UnscaleLong1000ths(long ulong1000ths)
        {
            return ulong1000ths / 1000.0;
        }

        public static double UnscaleInt10000ths(int int10000ths)
        {
            return int10000ths / 10000.0;
        }

        /// <summary>
        /// Pound units keep one decimal and kilogram units keep three; any other DensityUnit value
        /// falls through the switch and throws ArgumentOutOfRangeException.
        /// </summary>
        public static double LimitDensityDecimals(double density)
        {
            switch (UnitSettings.Current.DensityUnit)
            {
                case DensityUnit.PoundsPerBushel:
                case DensityUnit.PoundsPerCubicMeter:
                    return Math.Round(density, 1);
                case DensityUnit.KgPerBushel:
                case DensityUnit.KgPerCubicMeter:
                    return Math.Round(density, 3);
            }

            throw new ArgumentOutOfRangeException();
        }       

        /// <summary>
        /// Bushels keep one decimal and cubic metres keep three; any other VolumeUnit value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static double LimitVolumeDecimals(double volume)
        {
            switch (UnitSettings.Current.VolumeUnit)
            {
                case VolumeUnit.bu:
                    return Math.Round(volume, 1);
                case VolumeUnit.m3:
                    return Math.Round(volume, 3);
            }

            throw new ArgumentOutOfRangeException();
        }

        public static double LimitMoistureDecimals(double moisture)
        {
            return Math.Round(moisture, 1);
        }

        public static double LimitMoistureOffsetDecimals(double moistureOffset)
        {
            return Math.Round(moistureOffset, 1);
        }

        public static double LimitTemperatureDecimals(double temperature)
        {
            return Math.Round(temperature, 1);
        }
    }
}
