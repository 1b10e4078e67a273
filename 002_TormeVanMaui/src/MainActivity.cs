using Acr.UserDialogs;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;
using TormeVan.Parameters;
using RenviRio.Communication;
using RenviRio.Communication.Wifi.Adapter;
using RenviRio.FileOperations.Transactions;
using RenviRio.Protocol.Messages.DataPages;
using RenviRio.Reprogramming;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
#if ANDROID
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using AndroidX.AppCompat.App;
using TormeVan.Maui.Features.Imports.Pages;
using TormeVan.Maui.Platforms.Android.Serilog;
using Thread = System.Threading.Thread;
#endif

namespace TormeVan.Maui;

/// <summary>
/// SingleTask keeps one instance, so a syvofen link opened while the app runs arrives at
/// OnNewIntent instead of starting a new activity. The listed configuration changes are handled in
/// place, without recreating the activity.
/// </summary>
#if ANDROID
[Activity(Label = "SyvoFen Connect",
          Theme = "@style/Maui.SplashTheme",
          MainLauncher=true,
          ConfigurationChanges=ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density,
          LaunchMode = LaunchMode.SingleTask,
          ScreenOrientation = ScreenOrientation.UserPortrait)]
[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataSchemes = new[] { "syvofen" })]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Portrait is applied again at runtime, and night mode is forced off so the light theme is
        // used whatever the system setting.
        RequestedOrientation = ScreenOrientation.UserPortrait;
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
    }

    protected override void OnResume()
    {
        ((Shell.Current?.CurrentPage?.BindingContext as BasePageViewModel))?.EvaluateConnectionStatuses();
        base.OnResume();
    }

    protected override void OnNewIntent(Intent? intent)
    {
        var uri = intent.Data;
        // Only this callback authority is handled; other syvofen links are ignored.
        if(uri?.EncodedAuthority == "rallaria-callback")
        {
            var viewModel = Shell.Current.CurrentPage.BindingContext as RallaRiaImportPageViewModel;

            var parameters = uri.EncodedQuery ?? string.Empty;

            if (!string.IsNullOrEmpty(parameters) && parameters.Contains('='))
            {
                // Any '?' is stripped before splitting, e.g. "code=abc&state=x" gives code → abc
                // and state → x.
                var queryParams =
                    parameters
                        .Replace("?", "")
                        .Split('&')
                        .ToDictionary(x => x.Split('=')[0], x => x.Split('=')[1]);

                if (queryParams.TryGetValue("code", out string? code) && viewModel != null)
                {
                    viewModel.SetVerifierCode(code);
                }
            }
            else
            {
                // A callback with no key=value query reloads the organization list instead of
                // passing a code.
                viewModel?.ReloadOrganizations();
            }
        }
    }
}

// 007 (RequestSender, DirectoryInformation) and 006 (TaskThrowsExceptionOnMainThreadExtenstion) hold the
// copies that are built.
public class RequestSender : IRequestSender
{
    private global::Common.Logging.ILog _logger;
    private IUserDialogs _userDialogs;
    private CancellationTokenSource _cts;

    public RequestSender(global::Common.Tools.ILogProvider logProvider, IUserDialogs userDialogs)
    {
        _logger = logProvider.GetLogger<RequestSender>();
        _userDialogs = userDialogs;
    }

    /// <summary>
    /// Waits delay ms, sends the request, then waits timeout ms for CancelCurrentTimeout. With the
    /// defaults, the alert appears about 5.5 s after the call if nothing cancels it.
    /// </summary>
    public async Task SendRequestWithTimeout(Action requestMethod, Action timedOutCallback, string timedOutMessage, ushort delay = 500, ushort timeout = 5000)
    {
        await Task.Delay(TimeSpan.FromMilliseconds(delay)).ConfigureAwait(false);
        // Each call replaces the token source, so CancelCurrentTimeout stops only the most recent
        // wait.
        var cts = new CancellationTokenSource();
        _cts = cts;
        requestMethod?.Invoke();
        await ResponseTimeout(timeout, timedOutCallback, timedOutMessage, cts.Token).ConfigureAwait(false);
    }

    public void CancelCurrentTimeout()
    {
        _cts?.Cancel();
    }

    private async Task ResponseTimeout(ushort timeout, Action timedOutMethod, string timedOutMessage, CancellationToken cancelToken)
    {
        try
        {
            await Task.Delay(timeout, cancelToken).ConfigureAwait(false);
        }
        catch (TaskCanceledException ex)
        {
            _logger.Info("Timeout Cancelled. " + ex.Message);
        }

        // Uncancelled here means the full timeout elapsed. Dismissing the alert runs
        // timedOutMethod.
        if (!cancelToken.IsCancellationRequested)
        {
            _logger.Warn(timedOutMessage ?? "");
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.HideLoading();
                _userDialogs.Alert(new AlertConfig()
                {
                    Title = timedOutMessage,
                    Message = "There was no response from the controller.",
                    OnAction = timedOutMethod
                });
            });
        }
    }
}

public static class TaskThrowsExceptionOnMainThreadExtenstion
{
    /// <summary>
    /// Rethrows a faulted task's AggregateException on the main thread so the failure surfaces
    /// there. The same task is returned so callers can still await it.
    /// </summary>
    public static Task ThrowsExceptionOnMainThread(this Task task)
    {
        task.ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (t.Exception != null)
                    {
                        throw t.Exception;
                    }
                });
            }
        });

        return task;
    }
}

public class DirectoryInformation
{
    public DirectoryInformation(string _path)
    {
        Path = _path;
        // Name is the text after the last '/', e.g. "/data/logs" gives "logs"; a trailing '/'
        // gives an empty Name.
        Name = _path.Split(new char[] { '/' }).Last();
    }

    public string Path { get; private set; }
    public string Name { get; private set; }
}

#endif

public class SeriLogProvider : global::Common.Tools.ILogProvider
{
    public SeriLogProvider(string appLogDirectoryPath)
    {
        // Replaces the global Serilog logger and the Common.Logging adapter, so GetLogger depends
        // on this constructor having run. Debug is the minimum level, so Verbose events reach no
        // sink.
        Serilog.Log.Logger = new Serilog.LoggerConfiguration()
            .Enrich.With<ThreadIdEnricher>()
            .MinimumLevel.Debug()
            .WriteTo.Async(wt => wt.File(
                System.IO.Path.Combine(appLogDirectoryPath, "TormeVan_.txt"),
                restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] ({ThreadId}) [{SourceContext}] {Message}{NewLine}{Exception}",
                fileSizeLimitBytes: 10 * 1024 * 1024, // 10 MB
                rollingInterval: Serilog.RollingInterval.Day,
                rollOnFileSizeLimit: true,
                retainedFileCountLimit: 14 // Keep last 14 log files
            ))
            .WriteTo.Debug(restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] ({ThreadId}) [{SourceContext}] {Message}{NewLine}{Exception}")
#if ANDROID
            .WriteTo.Logcat("HMConnect", restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose, outputTemplate: "{Message:lj}{NewLine}{Exception}")
#endif
            .CreateLogger();

        global::Common.Logging.LogManager.Adapter = new global::Common.Logging.Serilog.SerilogFactoryAdapter(Serilog.Log.Logger);
    }

    public global::Common.Logging.ILog GetLogger<T>()
    {
        return global::Common.Logging.LogManager.GetLogger<T>();
    }

    public void CloseAndFlush()
    {
        Serilog.Log.CloseAndFlush();
    }
}

internal sealed class ConsoleWriteLineSink : Serilog.Core.ILogEventSink
{
    private readonly Serilog.Formatting.Display.MessageTemplateTextFormatter _formatter =
        new Serilog.Formatting.Display.MessageTemplateTextFormatter(
            "{Timestamp:HH:mm:ss.fff} [{Level:u3}] ({ThreadId}) [{SourceContext}] {Message:lj}{NewLine}{Exception}",
            formatProvider: null);

    public void Emit(Serilog.Events.LogEvent logEvent)
    {
        using var sw = new System.IO.StringWriter();
        _formatter.Format(logEvent, sw);

        Console.WriteLine(sw.ToString());
    }
}

public class ThreadIdEnricher : Serilog.Core.ILogEventEnricher
{
    public void Enrich(Serilog.Events.LogEvent logEvent, Serilog.Core.ILogEventPropertyFactory propertyFactory)
    {
        // An existing ThreadId is left as is; the value is the managed thread id.
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ThreadId", System.Threading.Thread.CurrentThread.ManagedThreadId));
    }
}
