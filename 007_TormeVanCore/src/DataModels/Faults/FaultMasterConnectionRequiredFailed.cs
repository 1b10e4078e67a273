/*
 * Describes a minor fault whose header and detail are fixed resource strings, with buttons and
 * action left to Fault.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultMasterConnectionRequiredFailed : Fault
    {
        public override FaultLevel Level => FaultLevel.Minor;

        public override string Header => ResourceStrings.FaultMasterConnectionRequiredFailedHeader;

        public override string Detail => ResourceStrings.FaultMasterConnectionRequiredFailedDetail;

    }
}
