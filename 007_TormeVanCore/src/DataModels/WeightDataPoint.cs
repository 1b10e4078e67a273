/*
 * Pairs a weight value with its time; both stay settable after construction.
 */
using System;

namespace TormeVan.Core.DataModels
{
    public class WeightDataPoint
    {
        public WeightDataPoint(double weight, DateTime time)
        {
            Weight = weight;
            Time = time;
        }
        public double Weight { get; set; }
        public DateTime Time { get; set; }
    }
}
