namespace TormeVan.Common.Common
{
    /// <summary>
    /// A windowed mean over at most the last sampleSize samples; with window 3 and samples 1, 2, 3,
    /// 4 the average is (2+3+4)/3 = 3.
    /// </summary>
    public class MovingAverage
    {
        private List<double> _samples;
        private uint _maxSamples;

        public double Average { get; private set; }

        public MovingAverage(uint sampleSize, double initialValue = double.NaN)
        {
            if (sampleSize == 0)
            {
                // A zero-sized window would let the sample list grow without limit and dividing by
                // it has no meaning, so it is rejected.
                throw new ArgumentOutOfRangeException("Cannot have 0 sample size for calculating moving average!");
            }

            _samples = new List<double>();
            _maxSamples = sampleSize;
            // NaN is the marker for "no start value", so NaN itself can never be passed in as a
            // real starting sample.
            if (double.IsNaN(initialValue))
            {
                ClearSamples();
            }
            else
            {
                // Give our moving average a starting value
                AddSample(initialValue);
            }
        }

        public double AddSample(double sample)
        {
            // Remove an element if we exceed our capacity
            if (_samples.Count == _maxSamples)
                _samples.RemoveAt(0);

            // Add an element
            _samples.Add(sample);

            // Calculate the new average and update our property
            Average = _samples.Average();

            return Average;
        }

        public double ClearSamples()
        {
            _samples.Clear();
            // An empty window reports 0 rather than NaN, which matters because List.Average throws
            // on an empty list.
            Average = 0;

            return Average;
        }
    }
}
