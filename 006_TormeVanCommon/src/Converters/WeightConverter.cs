/*
 * Converts kilogram values to pounds, tonnes, bushels or cubic metres and back, and also serves as
 * a MAUI value converter for kg-to-weight-unit bindings. Weight conversions scale directly by
 * EConstants factors. Bushel and cubic-metre conversions go through pounds, using a per-product
 * pounds-per-bushel figure, and the kg-to-volume direction is handed to UnitManager. Unrecognized
 * enum values fall back to kg for weight and to bushels for volume.
 */
using TormeVan.Common.Enums;
using System;
using System.Globalization;

namespace TormeVan.Common.Converters
{
    public class WeightConverter : IWeightConverter
    {
        /// <summary>
        /// This is the binding entry point. The value must be a boxed double in kg, because the
        /// cast unboxes it and a boxed int or a null throws. The parameter must be a WeightUnit, or
        /// an ArgumentException is raised.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Double result = 0;
            if (parameter is WeightUnit)
            {
                WeightUnit convertTo = (WeightUnit)parameter;
                result = ConvertKgToUnit((double)value, convertTo);
            }
            else
            {
                throw new ArgumentException("Invalid parameter type. WeightUnit was expected");
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        public double ConvertKgToBushels(double weightKg, double poundsPerBushel)
        {
            return UnitManager.ConvertKgToBushels(weightKg, poundsPerBushel);
        }

        public double ConvertKgToM3(double weightKg, double poundsPerBushel)
        {
            return UnitManager.ConvertKgToM3(weightKg, poundsPerBushel);
        }

        public double CovertKgToLbs(double weightKg)
        {
            return weightKg * EConstants.LB_PER_KG;
        }
        public double ConvertKgToUnit(double kgValue, WeightUnit unit)
        {
            Double result = 0;

            // Weight units other than lbs and t, including values outside the enum, come back
            // unchanged as kg.
            switch (unit)
            {
                case WeightUnit.lbs:
                    result = CovertKgToLbs(kgValue);
                    break;
                case WeightUnit.t:
                    result = kgValue * EConstants.TONNE_PER_KG;
                    break;
                case WeightUnit.kg:
                default:
                    result = kgValue;
                    break;
            }

            return result;
        }

        public double ConvertKgToSelectedVolumeUnit(double kgValue, VolumeUnit unit, double poundsPerBushel)
        {
            double result = 0;

            // Any unit other than m3 is converted as bushels.
            switch (unit)
            {
                case VolumeUnit.m3:
                    result = ConvertKgToM3(kgValue, poundsPerBushel);
                    break;

                case VolumeUnit.bu:
                default:
                    result = ConvertKgToBushels(kgValue, poundsPerBushel);
                    break;
            }

            return result;
        }

        public double ConvertPoundsToKg(double pounds)
        {
            return pounds / EConstants.LB_PER_KG;
        }

        /// <summary>
        /// This is the inverse of ConvertKgToUnit: pounds are divided by LB_PER_KG and tonnes by
        /// TONNE_PER_KG, so a round trip returns the input up to floating-point error.
        /// </summary>
        public double ConvertWeightValueToKg(double numericWeightValue, WeightUnit weightUnit)
        {
            switch (weightUnit)
            {
                case WeightUnit.lbs:
                    return ConvertPoundsToKg(numericWeightValue);
                case WeightUnit.t:
                    return numericWeightValue / EConstants.TONNE_PER_KG;
                case WeightUnit.kg:
                default:
                    return numericWeightValue;
            }
        }

        
        public double ConvertVolumeValueToKg(double value, double poundsPerBushel, VolumeUnit volumeUnit)
        {
            // Any unit other than m3 is treated as bushels. For example, 10 bu at 60 lb/bu gives
            // 600 lb, which is then divided by LB_PER_KG.
            if(volumeUnit != VolumeUnit.m3)
            {  // Convert to pounds
                return ConvertPoundsToKg(value * poundsPerBushel);
            }
            else
            {  // volumeUnit == m3
                // Cubic metres become bushels by dividing by M3_PER_BUSHEL, then pounds, then kg.
                // Only this branch rounds, to one decimal place.
                return Math.Round(((value / EConstants.M3_PER_BUSHEL) * poundsPerBushel) / EConstants.LB_PER_KG, 1);
            }
        }

        public double ConvertBushelsToKg(double bushelValue, double poundsPerBushel)
        {
            return ConvertPoundsToKg(bushelValue * poundsPerBushel);
        }
    }
}
