/*
 * Describes a minor fault with fixed header and detail; FaultOverloadedFront has the same shape.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultOverloadedBack : Fault
    {
        public override FaultLevel Level => FaultLevel.Minor;

        public override string Header => ResourceStrings.FaultOverloadedBackHeader;
        public override string Detail => ResourceStrings.FaultOverloadedBackDetail;

    }


}
