/*
 * Polling parameter container for the settings of two Merlin units, each with an excitation
 * voltage, a maximum rated weight and a sensitivity. It also holds cart weight limits, the
 * axle-to-hitch ratio, known and uncertified calibration weights, an unload timeout and confidence
 * and end-rate options. Most properties are read-write. Two events report changes to the
 * calibration factor and the uncertified weight.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.Merlin
{
    public interface IMerlinSettingsParameter : IPollingParameterContainer
    {
        ExcitationVoltage Merlin1ExcitationVoltage { get; set; }
        double Merlin1MaxRatedWeight { get; set; }
        double Merlin1Sensitivity { get; set; }
        ExcitationVoltage Merlin2ExcitationVoltage { get; set; }
        double Merlin2MaxRatedWeight { get; set; }
        double Merlin2Sensitivity { get; set; }
        double MaxCartWeight { get; set; }
        double AxleToHitchRatio { get; set; }
        double KnownWeight { get; set; }
        double UncertifiedWeight { get; set; }
        /// <summary>
        /// Get-only. A caller changes this value through SendNewCalibrationFactor,
        /// SendNewCalibrationFactorWeights or ResetCalibrationFactor, not by assignment.
        /// </summary>
        double CalibrationFactor { get; }
        double WeightChangeThreshold {  get; }
        double UnloadTimeout { get; set; }
        ConfidenceLevels BlockConfidence { get; set; }
        EndUnloadRate EndUnloadRate { get; set; }

        event EventHandler<EventArgs> CalibrationFactorUpdated;

        event EventHandler<EventArgs> UncertifiedWeightUpdated;

        void ZeroScale();

        /// <summary>
        /// Takes a decimal, but the WeightChangeThreshold getter returns a double.
        /// </summary>
        void SetWeightChangeThreshold(decimal weightChangeThreshold);

        void SendNewCalibrationFactorWeights();

        void ResetCalibrationFactor();

        void SendNewCalibrationFactor(double calibrationFactor);
    }
}
