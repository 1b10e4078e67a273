using global::Serilog;
using global::Serilog.Configuration;
using global::Serilog.Events;
using global::Serilog.Formatting;
using global::Serilog.Formatting.Display;

namespace TormeVan.Maui.Platforms.Android.Serilog
{
    /// <summary>
    /// Class to help configure log con figuration.
    /// </summary>
    public static class LogcatConfigurationExtensions
    {
        /// <summary>Constant value definition definition for setting a default output template.</summary>
        private const string DefaultConsoleOutputTemplate = "{Message:lj}{NewLine}{Exception}";

        /// <summary>
        /// Writes log events to the android logcat.
        /// </summary>
        /// <param name="sinkConfiguration">The logger sink configuration.</param>
        /// <param name="tag">The 'category' to be associated with the log event (should be fairly short).</param>
        /// <param name="restrictedToMinimumLevel">The minimum level for events passed through the sink.</param>
        /// <param name="outputTemplate">A message template describing the format used to write to the sink.</param>
        /// <param name="formatProvider">Supplies culture-specific formatting information, or null.</param>
        /// <returns>The log configuration.</returns>
        public static LoggerConfiguration Logcat(
            this LoggerSinkConfiguration sinkConfiguration,
            string tag,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
            string outputTemplate = DefaultConsoleOutputTemplate,
            IFormatProvider formatProvider = null)
        {
            // Both arguments are checked here so that a bad configuration fails when the logger is
            // built, not when the first event is written.
            if (sinkConfiguration == null) throw new ArgumentNullException(nameof(sinkConfiguration));
            if (outputTemplate == null) throw new ArgumentNullException(nameof(outputTemplate));
            // The template is parsed once here and shared by every event this sink writes.
            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);

            return sinkConfiguration.Sink(new LogcatSink(tag, formatter, restrictedToMinimumLevel));
        }

        /// <summary>
        /// Writes log events to the android logcat log.
        /// </summary>
        /// <param name="sinkConfiguration">The logger sink configuration.</param>
        /// <param name="tag">The 'category' to be associated with the log event (should be fairly short).</param>
        /// <param name="formatter">Controls the rendering of log events into text, for example to log JSON.</param>
        /// <param name="restrictedToMinimumLevel">The minimum level for events passed through the sink.</param>
        /// <param name="syncRoot">Not used.</param>
        /// <returns>The log configuration.</returns>
        public static LoggerConfiguration Logcat(
            this LoggerSinkConfiguration sinkConfiguration,
            string tag,
            ITextFormatter formatter,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
            object syncRoot = null)
        {
            // Unlike the template overload, the tag is not checked here; a null tag is rejected by
            // the LogcatSink constructor instead.
            if (sinkConfiguration == null) throw new ArgumentNullException(nameof(sinkConfiguration));
            if (formatter == null) throw new ArgumentNullException(nameof(formatter));

            // syncRoot is accepted but never passed to the sink, so it has no effect on how events
            // are written.
            return sinkConfiguration.Sink(new LogcatSink(tag, formatter, restrictedToMinimumLevel));
        }
    }
}
