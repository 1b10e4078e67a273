/*
 * Represents the all-clear state as a Fault at level OK, so it can stand where a fault is
 * expected.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class NoFaults : Fault
    {
        public override FaultLevel Level => FaultLevel.OK;

        public override string Header => ResourceStrings.NoFaultsHeader;

        public override string Detail => string.Empty;
    }
}
