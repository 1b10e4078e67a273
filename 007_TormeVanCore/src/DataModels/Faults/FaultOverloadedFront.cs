/*
 * Describes a minor fault with fixed header and detail; FaultOverloadedBack has the same shape.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultOverloadedFront : Fault
    {
        public override FaultLevel Level => FaultLevel.Minor;

        public override string Header => ResourceStrings.FaultOverloadedFrontHeader;
        public override string Detail => ResourceStrings.FaultOverloadedFrontDetail;
    }
}
