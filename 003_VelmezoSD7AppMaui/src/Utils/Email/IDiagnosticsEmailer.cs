using System;

namespace Velmezo.SD7.App.Maui.Utils.Email
{
    /// <summary>
    /// Sends diagnostics with an optional message and returns a bool, while progress and failure
    /// text arrive through the two string events.
    /// </summary>
    public interface IDiagnosticsEmailer
    {
        bool SendDiagnostics(string message = "");

        event EventHandler<string> StatusUpdated;
        event EventHandler<string> EmailSendFailed;
    }
}
