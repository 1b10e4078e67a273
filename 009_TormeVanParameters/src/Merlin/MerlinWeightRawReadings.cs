/*
 * Packed sequential layout of raw weight readings. It holds signed int weights for cart, axle,
 * filtered, five loadcells and EMA, byte online flags, a short load balance, an overload state, an
 * unsigned last-unload weight and time, and five loadcell error values. Pack = 1 leaves no
 * padding, so reordering or retyping a field moves every offset after it.
 */
using System.Runtime.InteropServices;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.Merlin
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MerlinWeightRawReadings
    {
        public int TotalCartWeight;
        public int TotalAxleWeight;
        public int TotalFilteredCartWeight;
        public int Loadcell1Weight;
        public int Loadcell2Weight;
        public int Loadcell3Weight;
        public int Loadcell4Weight;
        public int Loadcell5Weight;
        public byte Merlin1Online;
        public byte Merlin2Online;
        public short LoadBalance;
        public OverloadedState OverloadedState;
        public uint LastUnloadWeight;
        public uint LastUnloadTime;
        public int TotalEmaWeight;
        public LoadcellError Loadcell1Error;
        public LoadcellError Loadcell2Error;
        public LoadcellError Loadcell3Error;
        public LoadcellError Loadcell4Error;
        public LoadcellError Loadcell5Error;
    }
}
