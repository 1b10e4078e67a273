/*
 * Adds a Serilog sink that writes log events to Android logcat under a fixed tag. The two Logcat
 * extension overloads check their inputs and register a LogcatSink. One overload builds a
 * MessageTemplateTextFormatter from an output template, and the other uses a formatter the caller
 * supplies. The sink drops events below its minimum level, renders each remaining event to a
 * string, and then calls the Android Log method that matches the event's level.
 */
using Android.Util;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using Log = Android.Util.Log;

namespace Velmezo.SD7.App.Maui.Platforms.Android.Serilog;

public static class LogcatConfigurationExtensions
{
    /// <summary>
    /// Renders only the message (the lj format writes literal strings without quotes, with JSON for
    /// structured values), a newline and any exception; logcat adds its own timestamp and level.
    /// </summary>
    const string DefaultConsoleOutputTemplate = "{Message:lj}{NewLine}{Exception}";

    /// <summary>
    /// Passing null for outputTemplate throws rather than falling back to the default template.
    /// </summary>
    public static LoggerConfiguration Logcat(this LoggerSinkConfiguration sinkConfiguration, string tag, LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, string? outputTemplate = DefaultConsoleOutputTemplate, IFormatProvider? formatProvider = null)
    {
        if (sinkConfiguration == null)
            throw new ArgumentNullException(nameof(sinkConfiguration));

        if (outputTemplate == null)
            throw new ArgumentNullException(nameof(outputTemplate));

        var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);

        return sinkConfiguration.Sink(new LogcatSink(tag, formatter, restrictedToMinimumLevel));
    }

    /// <summary>
    /// The syncRoot argument is accepted but not passed to the sink.
    /// </summary>
    public static LoggerConfiguration Logcat(this LoggerSinkConfiguration sinkConfiguration, string tag, ITextFormatter formatter, LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, object? syncRoot = null)
    {
        if (sinkConfiguration == null)
            throw new ArgumentNullException(nameof(sinkConfiguration));

        if (formatter == null)
            throw new ArgumentNullException(nameof(formatter));

        return sinkConfiguration.Sink(new LogcatSink(tag, formatter, restrictedToMinimumLevel));
    }
}

class LogcatSink : ILogEventSink
{
    readonly string _tag;
    readonly ITextFormatter _formatter;
    readonly LogEventLevel _restrictedToMinimumLevel;

    public LogcatSink(string tag, ITextFormatter formatter, LogEventLevel restrictedToMinimumLevel)
    {
        // The tag is the only constructor argument checked here; the formatter relies on the
        // extension methods' check.
        _tag = tag ?? throw new ArgumentNullException(nameof(tag));
        _formatter = formatter;
        _restrictedToMinimumLevel = restrictedToMinimumLevel;
    }

    public void Emit(LogEvent logEvent)
    {
        // Applies the sink's own level filter in addition to the logger's, e.g. a Debug event is
        // dropped when the minimum is Information.
        if (logEvent.Level < _restrictedToMinimumLevel)
            return;

        // A fresh writer per event keeps the output of concurrent Emit calls separate.
        using (var writer = new StringWriter())
        {
            _formatter.Format(logEvent, writer);
            var message = writer.ToString();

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
                case LogEventLevel.Error:
                // Logcat has no level that maps to Fatal here, so Fatal and Error events are both
                // written as errors.
                case LogEventLevel.Fatal:
                    Log.Error(_tag, message);
                    break;
            }
        }
    }
}
