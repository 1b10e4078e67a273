/*
 * Reports pending operations as a minor fault with header and detail text from the resource
 * strings. Its two-button prompt uses the take-me-there and close labels.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultHasPendingOperations : Fault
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
                return ResourceStrings.FaultHasPendingOperationsHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultHasPendingOperationsDetail;
            }
        }

        public override string OkMessage
        {
            get
            {
                return ResourceStrings.TakeMeThere;
            }
        }

        public override string CancelMessage
        {
            get
            {
                return ResourceStrings.Close;
            }
        }

        /// <summary>
        /// Nothing in this class assigns the callback. It holds whatever the raising code attaches,
        /// or null when nothing is attached.
        /// </summary>
        public override Action Action { get; set; }
    }
}
