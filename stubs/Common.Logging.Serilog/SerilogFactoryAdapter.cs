// Stand-in for the Common.Logging.Serilog package (not served here): SerilogFactoryAdapter, which
// hands every Common.Logging call to a Serilog logger, with the logger's name as SourceContext.
using Common.Logging.Factory;
using Serilog.Core;
using Serilog.Events;

namespace Common.Logging.Serilog;

public class SerilogFactoryAdapter(global::Serilog.ILogger logger) : AbstractCachingLoggerFactoryAdapter(true)
{
    protected override ILog CreateLogger(string name)
        => new SerilogCommonLogger(logger.ForContext(Constants.SourceContextPropertyName, name));
}

public class SerilogCommonLogger(global::Serilog.ILogger logger) : AbstractLogger
{
    public override bool IsTraceEnabled => logger.IsEnabled(LogEventLevel.Verbose);
    public override bool IsDebugEnabled => logger.IsEnabled(LogEventLevel.Debug);
    public override bool IsInfoEnabled => logger.IsEnabled(LogEventLevel.Information);
    public override bool IsWarnEnabled => logger.IsEnabled(LogEventLevel.Warning);
    public override bool IsErrorEnabled => logger.IsEnabled(LogEventLevel.Error);
    public override bool IsFatalEnabled => logger.IsEnabled(LogEventLevel.Fatal);

    protected override void WriteInternal(LogLevel level, object message, Exception exception)
    {
        var serilogLevel = level switch
        {
            LogLevel.Trace or LogLevel.All => LogEventLevel.Verbose,
            LogLevel.Debug => LogEventLevel.Debug,
            LogLevel.Info => LogEventLevel.Information,
            LogLevel.Warn => LogEventLevel.Warning,
            LogLevel.Error => LogEventLevel.Error,
            _ => LogEventLevel.Fatal,
        };
        // The message is already formatted by Common.Logging, so it is written as text, not as a template.
        logger.Write(serilogLevel, exception, "{Message:l}", message?.ToString());
    }
}
