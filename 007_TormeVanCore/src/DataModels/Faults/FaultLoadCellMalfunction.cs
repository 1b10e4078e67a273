/*
 * Defines a critical fault with fixed header, detail and button captions from the resource
 * strings.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultLoadCellMalfunction : Fault
    {
        public override FaultLevel Level => FaultLevel.Critical;

        public override string Header => ResourceStrings.FaultLoadCellMalfunctionHeader;
        public override string Detail => ResourceStrings.FaultLoadCellMalfunctionDetail;
        public override string OkMessage => ResourceStrings.TakeMeThere;
        public override string CancelMessage => ResourceStrings.Close;
        /// <summary>
        /// Null until assigned, so the confirm button has nothing to run until the raiser supplies
        /// the target step.
        /// </summary>
        public override Action Action { get; set; }

    }
}
