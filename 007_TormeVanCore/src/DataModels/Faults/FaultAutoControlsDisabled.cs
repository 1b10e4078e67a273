/*
 * Reports disabled auto controls as a minor fault with header and detail text from the resource
 * strings. Its two-button prompt labels the confirm choice with the take-me-there text and the
 * cancel choice with the close text.
 */
using System;
using TormeVan.Common;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultAutoControlsDisabled : Fault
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
                return ResourceStrings.FaultAutoControlsDisabledHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultAutoControlsDisabledDetail;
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
        /// or null if nothing is attached.
        /// </summary>
        public override Action Action { get; set; }
    }
}
