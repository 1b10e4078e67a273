/*
 * Reports a failed automatic fold as a critical fault with header and detail text from the
 * resource strings. Like the other prompt-style faults, it labels its buttons with take-me-there
 * and close.
 */
using System;
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultAutoFoldFail : Fault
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
                return ResourceStrings.FaultAutoFoldFailHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultAutoFoldFailDetail;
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
        /// The raising code supplies this callback. This class never sets it, so it stays null
        /// until a caller assigns one.
        /// </summary>
        public override Action Action { get; set; }
    }
}
