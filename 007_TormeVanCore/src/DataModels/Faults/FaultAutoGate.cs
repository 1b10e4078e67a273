/*
 * Describes an auto gate condition as a minor fault. Its header and detail are fixed resource
 * strings, and it adds no buttons or callback of its own.
 */
using TormeVan.Common;


namespace TormeVan.Core.DataModels.Faults
{
    public class FaultAutoGate : Fault
    {
        public override FaultLevel Level
        {
            get
            {
                return FaultLevel.Minor;
            }
        }

        public override string Header
        {
            get
            {
                return ResourceStrings.FaultAutoGateHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultAutoGateDetail;
            }
        }
    }
}
