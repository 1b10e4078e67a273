/*
 * Reports a controller programmed for a different product as a critical fault. It uses the
 * wrong-controller header and detail strings, and its take-me-there and close buttons run whatever
 * callback the raiser attaches.
 */
using System;
using TormeVan.Common;


namespace TormeVan.Core.DataModels.Faults
{
    public class FaultControllerProgrammedWithDifferentVelmezoProduct : Fault 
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
                return ResourceStrings.FaultWrongControllerHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultWrongControllerDetail;
            }
        }

        /// <summary>
        /// Left unset here, so it stays null until the code that creates the fault assigns a
        /// callback.
        /// </summary>
        public override Action Action { get; set; }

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
    }
}
