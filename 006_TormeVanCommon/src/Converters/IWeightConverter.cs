using TormeVan.Common.Enums;
using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;

namespace TormeVan.Common.Converters
{
    /// <summary>
    /// Also a binding converter; conversion runs from kilograms to the display unit only.
    /// </summary>
    public interface IWeightConverter : IValueConverter
    {

        /// <summary>
        /// Converts a value in Kilograms to Bushels
        /// </summary>
        /// <param name="weightKg"></param>
        /// <param name="poundsPerBushel"></param>
        /// <returns></returns>
        public double ConvertKgToBushels(double weightKg, double poundsPerBushel);

        /// <summary>
        /// Test weight in pounds per bushel converts mass to volume.
        /// </summary>
        public double ConvertKgToM3(double weightKg, double poundsPerBushel);


        public double ConvertKgToUnit(double kgValue, WeightUnit unit);

        public double ConvertKgToSelectedVolumeUnit(double kgValue, VolumeUnit unit, double poundsPerBushel);

        /// <summary>
        /// Converts a weight value (lbs, kg, or t) to Kilograms.
        /// </summary>
        /// <param name="weightValue">The numeric weight value</param>
        /// <param name="weightUnit">Units of the input weight value</param>
        public double ConvertWeightValueToKg(double weightValue, WeightUnit weightUnit);

        /// <summary>
        /// Converts a volume value (m3 or bu) to Kilograms.
        /// </summary>
        /// <param name="weightValue">The numeric weight value</param>
        /// <param name="poundsPerBushel">The Product Test Weight</param>
        /// <param name="volumeUnit">Units of the input volume value</param>
        public double ConvertVolumeValueToKg(double weightValue, double poundsPerBushel, VolumeUnit volumeUnit);

        /// <summary>
        /// Example: 100 bushels at 56 lb/bu is 5600 lb, then divided into kilograms.
        /// </summary>
        public double ConvertBushelsToKg(double bushelValue, double poundsPerBushel);
    }
}
