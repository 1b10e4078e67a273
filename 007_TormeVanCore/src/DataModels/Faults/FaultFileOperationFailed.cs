/*
 * Defines a minor fault offering restart and close buttons, with fixed resource text.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultFileOperationFailed : Fault
    {
        public override FaultLevel Level => FaultLevel.Minor;

        public override string Header => ResourceStrings.FaultFileOperationFailedHeader;

        public override string Detail => ResourceStrings.FaultFileOperationFailedDetail;

        public override string OkMessage => ResourceStrings.Restart;

        public override string CancelMessage => ResourceStrings.Close;

        /// <summary>
        /// Settable so the raiser can attach the restart behaviour; it stays null until assigned,
        /// so nothing runs on confirm before then.
        /// </summary>
        public override Action Action { get; set; }

    }
}
