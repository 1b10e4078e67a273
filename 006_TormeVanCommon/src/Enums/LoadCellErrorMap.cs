/*
 * Looks up a localized header and detail text for a load-cell error code. Codes not in the table
 * fall back to the unidentified-error texts.
 */
using System.Collections.Generic;

namespace TormeVan.Common.Enums
{
    public static class LoadCellErrorMap
    {
        /// <summary>
        /// The map is built once, when the class is first used, so the resource strings are read at
        /// that moment. A duplicate key in the initializer would throw while the type initializes,
        /// and every later access would then fail.
        /// </summary>
        private static readonly Dictionary<LoadcellError, (string Header, string Detail)> Map = new()
        {
            { LoadcellError.NONE,                   (ResourceStrings.LoadCellErrorNoneHeader, ResourceStrings.LoadCellErrorNoneDetail) },
            { LoadcellError.ANOMALY_WARN,           (ResourceStrings.LoadCellErrorAnomalyWarnHeader, ResourceStrings.LoadCellErrorAnomalyWarnDetail) },
            { LoadcellError.DRIFT_WARN,             (ResourceStrings.LoadCellErrorDriftWarnHeader,ResourceStrings.LoadCellErrorDriftWarnDetail) },
            { LoadcellError.OC_SIG_POS,             (ResourceStrings.LoadCellErrorOcSigPosHeader, ResourceStrings.LoadCellErrorOcSigPosDetail) },
            { LoadcellError.OC_SIG_NEG,             (ResourceStrings.LoadCellErrorOcSigNegHeader, ResourceStrings.LoadCellErrorOcSigNegDetail) },
            { LoadcellError.OC_EXC_POS,             (ResourceStrings.LoadCellErrorOcExcPosHeader, ResourceStrings.LoadCellErrorOcExcPosDetail) },
            { LoadcellError.OC_EXC,                 (ResourceStrings.LoadCellErrorOcExcHeader, ResourceStrings.LoadCellErrorOcExcNegDetail) },
            { LoadcellError.SC_SIG_EXC,             (ResourceStrings.LoadCellErrorScSigExcHeader, ResourceStrings.LoadCellErrorScSigExcDetail) },
            { LoadcellError.SC_SIG_POS_SIG_NEG,     (ResourceStrings.LoadCellErrorScSigPosSigNegHeader, ResourceStrings.LoadCellErrorScSigPosSigNegDetail) },
            { LoadcellError.SC_EXCITATION,          (ResourceStrings.LoadCellErrorScExcitationHeader, ResourceStrings.LoadCellErrorScExcitationDetail) },
            { LoadcellError.UNIDENTIFIED,           (ResourceStrings.LoadCellErrorUnidentifiedHeader, ResourceStrings.LoadCellErrorUnidentifiedDetail) }
    };

        /// <summary>
        /// Returns true only for codes present in the table. On false the out value still holds the
        /// unidentified pair, so callers can display it without a null check.
        /// </summary>
        public static bool GetDetails(LoadcellError errorKey, out (string Header, string Detail) errorDetails)
        {
            if(Map.TryGetValue(errorKey, out errorDetails)) {
                return true;
            }
            // This pair equals the UNIDENTIFIED entry, so only the return value tells a missing
            // code apart from a real UNIDENTIFIED.
            errorDetails = (ResourceStrings.LoadCellErrorUnidentifiedHeader, ResourceStrings.LoadCellErrorUnidentifiedDetail);
            return false;
        }
    }
}
