/*
 * Defines a fault with fixed text, a confirm button and a dismiss button, and an action set from
 * outside.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultICloudConnection : Fault
    {
        /// <summary>
        /// Ranked OK, the same level NoFaults uses, so it is not graded as minor or critical.
        /// </summary>
        public override FaultLevel Level => FaultLevel.OK;

        public override string Header => ResourceStrings.FaultICloudConnectionHeader;
        public override string Detail => ResourceStrings.FaultICloudConnectionDetail;
        public override string OkMessage => ResourceStrings.TakeMeThere;
        public override string CancelMessage => ResourceStrings.Dismiss;
        public override Action Action { get; set; }

    }
}
