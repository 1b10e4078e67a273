/*
 * Polling parameter container that exposes smart-filter output as doubles: envelope top and
 * bottom, noise envelope magnitude, confidence and the filtered weight.
 */
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.SmartFilterResult
{
    public interface ISmartFilterResultParameter : IPollingParameterContainer
    {
        double EnvelopeTop { get; }
        double EnvelopeBottom { get; }
        double NoiseEnvelopeMagnitude { get; }
        double Confidence { get; }
        double SmartFilteredWeight { get; }

    }
}
