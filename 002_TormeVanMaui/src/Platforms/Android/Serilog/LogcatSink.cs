/*
 * Serilog sink that renders each log event through a text formatter and writes the result to
 * Android logcat under a fixed tag. The logcat priority is chosen from the event level, and events
 * below the configured minimum level are dropped before any formatting happens.
 */
using System.IO;
using Android.Util;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Exception = System.Exception;

namespace TormeVan.Maui.Platforms.Android.Serilog
{
    internal class LogcatSink : ILogEventSink
    {
        private ITextFormatter _formatter;
        private LogEventLevel _restrictedToMinimumLevel;
        private readonly string _tag;

        public LogcatSink(string tag, ITextFormatter formatter, LogEventLevel restrictedToMinimumLevel)
        {
            _formatter = formatter;
            _restrictedToMinimumLevel = restrictedToMinimumLevel;
            // The tag is required, and a null tag throws here so Emit never passes null to logcat;
            // the formatter is stored without a check here.
            _tag = tag ?? throw new ArgumentNullException(nameof(tag));
        }

        public void Emit(LogEvent logEvent)
        {
            // This relies on the enum order Verbose < Debug < Information < Warning < Error <
            // Fatal; with the default Verbose minimum every event passes.
            if (logEvent.Level < _restrictedToMinimumLevel)
            {
                return;
            }

            // Each event is rendered into a fresh StringWriter, so the formatter's whole output,
            // including any newline and exception text from the template, becomes one logcat
            // message.
            using (var renderSpace = new StringWriter())
            {
                _formatter.Format(logEvent, renderSpace);
                var message = renderSpace.ToString();

                switch (logEvent.Level)
                {
                    case LogEventLevel.Verbose:
                        Log.Verbose(_tag, message);
                        break;

                    case LogEventLevel.Debug:
                        Log.Debug(_tag, message);
                        break;

                    case LogEventLevel.Information:
                        Log.Info(_tag, message);
                        break;

                    case LogEventLevel.Warning:
                        Log.Warn(_tag, message);
                        break;

                    // Fatal has no priority of its own in this switch, so Fatal events are written
                    // with the Error priority.
                    case LogEventLevel.Error:
                    case LogEventLevel.Fatal:
                        Log.Error (_tag, message);
                        break;
                }
            }
        }
    }
}
