/*
 * Packs two ulong ids into one Guid and back: extendedId fills bytes 0-7 and id fills bytes 8-15,
 * in BitConverter's machine byte order, so SetIdAndExtendedFromGuid reverses
 * GetGuidFromIdAndExtended.
 */
using System;
using System.Linq;

namespace TormeVan.Common
{
    public static class IdConverter
    {
        public static Guid GetGuidFromIdAndExtended(ulong id, ulong extendedId)
        {
            // Two zeros give Guid.Empty, which the packing would produce anyway.
            if (id == 0 && extendedId == 0)
            {
                return Guid.Empty;
            }

            var first = BitConverter.GetBytes(id);
            var second = BitConverter.GetBytes(extendedId);

            var result = second.Concat(first);

            return new Guid(result.ToArray());
        }

        public static void SetIdAndExtendedFromGuid(Guid guid, out ulong id, out ulong extendedId)
        {
            var guidBytes = guid.ToByteArray();
            id = BitConverter.ToUInt64(guidBytes, 8);
            extendedId = BitConverter.ToUInt64(guidBytes, 0);
        }
    }
}
