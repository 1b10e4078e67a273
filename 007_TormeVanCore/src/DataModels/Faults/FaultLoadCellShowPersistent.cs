/*
 * Defines a critical fault with its own detail and clear and dismiss buttons, plus an assignable
 * action.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultLoadCellShowPersistent : Fault
    {
        public override FaultLevel Level => FaultLevel.Critical;

        /// <summary>
        /// Reuses the malfunction header, so this fault and FaultLoadCellMalfunction share a title
        /// and differ only in detail and buttons.
        /// </summary>
        public override string Header => ResourceStrings.FaultLoadCellMalfunctionHeader;
        public override string Detail => ResourceStrings.FaultLoadCellPersistentDetail;
        public override string OkMessage => ResourceStrings.Clear;
        public override string CancelMessage => ResourceStrings.Dismiss;
        public override Action Action { get; set; }

    }
}
