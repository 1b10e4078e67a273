/*
 * Reports a software version mismatch as a critical fault with take-me-there and close buttons.
 * Unlike the other prompt faults, it declares its callback as nullable.
 */
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultMismatchSoftwareVersion : Fault
    {
        public override FaultLevel Level => FaultLevel.Critical;

        public override string Header => ResourceStrings.FaultMisMatchSoftwareVersionHeader;

        public override string Detail => ResourceStrings.FaultMismatchSoftwareVersionDetail;

        public override string OkMessage => ResourceStrings.TakeMeThere;

        public override string CancelMessage => ResourceStrings.Close;
        public override System.Action? Action { get; set; }
    }
}
