/*
 * Packed sequential block of five int smart-filter values. With Pack = 1, the field order alone
 * fixes each byte offset.
 */
using System.Runtime.InteropServices;

namespace TormeVan.Parameters.SmartFilterResult
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SmartFilterResultRawReadings
    {
       public int envelopeTop;
       public int envelopeBottom;
       public int noiseEnvelopeMagnitude;
       public int confidence;
       public int smartFilterOutput;
    }
}
