/*
 * Describes a critical fault with a fixed header and detail from the resource strings, and nothing
 * else overridden.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultDisconnected : Fault
    {
        public override FaultLevel Level => FaultLevel.Critical;

        public override string Header => ResourceStrings.FaultDisconnectedHeader;

        public override string Detail => ResourceStrings.FaultDisconnectedDetail;
    }
}
