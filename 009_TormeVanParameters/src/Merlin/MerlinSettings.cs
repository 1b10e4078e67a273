/*
 * Packed structs that lay out the control data byte-for-byte. RawMerlinControl embeds two
 * MerlinSettings blocks, followed by integer fields for the cart weight, the ratio and the
 * calibration values. Pack = 1 inserts no padding, so field order and field types fix every
 * offset.
 */
using System.Runtime.InteropServices;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.Merlin
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawMerlinControl
    {
        public MerlinSettings merlin1;
        public MerlinSettings merlin2;
        public uint maxCartWeight;
        public ushort axleToHitchRatio;
        public uint certifiedWeight;
        public uint uncertifiedWeight;
        public uint calibrationRatio;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MerlinSettings
    {
        public ExcitationVoltage excitation;
        public ushort fullScaleWeight;
        public uint sensitivity;
    }
}
