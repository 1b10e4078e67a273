/*
 * Reports a failed data migration as a critical fault. Its header and detail are fixed resource
 * strings, and it adds no buttons or callback of its own.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultDataMigrationFailed : Fault
    {

        public override FaultLevel Level
        {
            get
            {
                return FaultLevel.Critical;
            }
        }

        public override string Header
        {
            get
            {
                return ResourceStrings.FaultDataMigrationFailedHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultDataMigrationFailedDetail;
            }
        }
    }
}
