/*
 * Marks a data migration that is still running as a minor fault. Its header and detail text come
 * from fixed resource strings, and it adds nothing to the base fault type.
 */
using TormeVan.Common;


namespace TormeVan.Core.DataModels.Faults
{
    public class DataMigrationInProgress : Fault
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
                return ResourceStrings.FaultDataMigrationInProgressHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultDataMigrationInProgressDetail;
            }
        }


    }
}
