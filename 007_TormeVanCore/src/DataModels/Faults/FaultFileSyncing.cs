/*
 * Describes file syncing at the OK level, which is the lowest severity among these fault types.
 * Its header and detail are taken from the low-bandwidth-mode resource strings.
 */
using TormeVan.Common;


namespace TormeVan.Core.DataModels.Faults
{
    public class FaultFileSyncing : Fault
    {
        public override FaultLevel Level
        {
            get
            {
                return FaultLevel.OK;
            }
        }

        public override string Header
        {
            get
            {
                return ResourceStrings.FaultLowBandwidthModeHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultLowBandwidthModeDetail;
            }
        }
    }
}
