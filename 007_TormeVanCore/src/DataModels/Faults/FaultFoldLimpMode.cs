/*
 * Describes fold limp mode as a minor fault. Its header and detail are fixed resource strings, and
 * it adds no buttons or callback of its own.
 */
using TormeVan.Common;


namespace TormeVan.Core.DataModels.Faults
{
    public class FaultFoldLimpMode : Fault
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
                return ResourceStrings.FaultFoldLimpModeHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultFoldLimpModeDetail;
            }
        }
    }
}
