/*
 * Describes a minor fault whose header and detail are fixed resource strings; button captions and
 * any action come from the base Fault class.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultAugerUnfolded : Fault
    {
        public override FaultLevel Level => FaultLevel.Minor;

        public override string Header => ResourceStrings.FaultAugerUnfoldedHeader;

        public override string Detail => ResourceStrings.FaultAugerUnfoldedDetail;
    }
}
