using Common.Logging;
using Serilog;
using Common.Logging.Serilog;
using System.IO;
using Serilog.Events;
#if ANDROID
using Velmezo.SD7.App.Maui.Platforms.Android.Serilog;
#endif

namespace Velmezo.SD7.App.Maui.Utils.LogProviders
{
    public class SeriLogProvider : Common.Tools.ILogProvider
    {
        public SeriLogProvider(string appLogDirectoryPath)
        {
            // Replaces the global Serilog logger and the Common.Logging adapter, so the last
            // provider constructed wins.
            Log.Logger = new LoggerConfiguration()
                .Enrich.With(new ThreadIdEnricher())
                .MinimumLevel.Debug()
                .WriteTo.Async(wt => wt.File(
                        Path.Combine(appLogDirectoryPath, "Velmezo_SD7_App_.txt"),
                        outputTemplate:
                        "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] ({ThreadId}) [{SourceContext}] {Message}{NewLine}{Exception}",
                        fileSizeLimitBytes: 10485760,
                        levelSwitch: null,
                        rollingInterval: RollingInterval.Day,
                        rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 14),
                    10000)
                .WriteTo.Debug(LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] ({ThreadId}) [{SourceContext}] {Message}{NewLine}{Exception}")
#if ANDROID
                .WriteTo.Logcat("Super Duper 7", LogEventLevel.Verbose, "{Message:lj}{NewLine}{Exception}")
#endif
                .CreateLogger();
            LogManager.Adapter = new SerilogFactoryAdapter(Log.Logger);
        }
        
        public ILog GetLogger<T>() => LogManager.GetLogger<T>();

        /// <summary>
        /// Call before exit so events still in the async buffer are written.
        /// </summary>
        public void CloseAndFlush() => Log.CloseAndFlush();
    }
}
