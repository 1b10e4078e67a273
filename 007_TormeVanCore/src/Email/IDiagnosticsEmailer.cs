/*
 * Sends diagnostics with an optional message and raises events for status updates and failed email
 * sends.
 */
using System;

namespace TormeVan.Core.Email
{
    public interface IDiagnosticsEmailer
    {
        bool SendDiagnostics(string message = "");
        event EventHandler<string> StatusUpdated;
        event EventHandler<string> EmailSendFailed;
    }
}
