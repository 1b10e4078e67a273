using Acr.UserDialogs;
using CommunityToolkit.Maui;
using Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;
#if ANDROID
using Velmezo.SD7.App.Maui.Platforms.Android;
#endif
using Velmezo.SD7.App.Maui.Utils.Email;
using Velmezo.SD7.App.Maui.Utils.LogProviders;
using Velmezo.SD7.App.Maui.Utils.Services;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.DiagnosticsParameter;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.FileParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.FileOperations;
using RenviRio.Reprogramming;
using MR.Gestures;
using CheckVersionService = Velmezo.SD7.App.Maui.Utils.Services.CheckVersionService;
using Microsoft.Extensions.Logging;
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using CsvHelper;
#if ANDROID
using Android.Runtime;
using Android.App;
#endif

namespace Velmezo.SD7.App.Maui;

public static class MauiProgram
{
	private static IFormsDevice? _deviceWrapper;
	public static MauiApp CreateMauiApp()
	{
#if ANDROID
		UserDialogs.Init(()=> Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
#endif
        MauiAppBuilder builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
				fonts.AddFont("fa-solid-900.otf", "FontAwesomeSolid");
			})
			.ConfigureMRGestures()
			.ConfigureEssentials(essentials =>
			{
				essentials.UseVersionTracking();
			})
			.ConfigureMauiHandlers(handlers =>
			{
#if ANDROID
				handlers.AddHandler<Shell, CustomShellRenderer>();
#endif
			});
		builder.RegisterServices().RegisterPages();
        return builder.Build();
	}

	private static MauiAppBuilder RegisterServices(this MauiAppBuilder builder)
	{
		// Register the app info
		builder.Services.AddSingleton(AppInfo.Current);
		// Register the preferences and secure storage	
		builder.Services.AddSingleton(Preferences.Default);
		builder.Services.AddSingleton(SecureStorage.Default);
		// Register the messaging center
        builder.Services.AddSingleton(MessagingCenter.Instance);
		builder.Services.AddSingleton<IAppNavigator, AppNavigator>();
		_deviceWrapper = new DeviceWrapper();
		builder.Services.AddSingleton(_deviceWrapper);
		var backgroundPollFactory = new BackgroundThreadPollFactory();
		builder.Services.AddSingleton((IBackgroundPollFactory)backgroundPollFactory);
		var serilogProvider = new SeriLogProvider("App_Logs");
		// Logs go under the app's external files directory in Velmezo_SD7/App_Logs; this replaces
		// the provider built on the line above, so only this one is registered and used.
#if ANDROID
		serilogProvider = new SeriLogProvider(Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "Velmezo_SD7", "App_Logs"));
		builder.Services.AddSingleton((ILogProvider)serilogProvider);
		builder.Services.AddSingleton<ILocalFileIO>(new LocalFileIO(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath));
#else
		// Elsewhere the app's own data folder takes the place of the external files directory.
		serilogProvider = new SeriLogProvider(Path.Combine(FileSystem.AppDataDirectory, "Velmezo_SD7", "App_Logs"));
		builder.Services.AddSingleton((ILogProvider)serilogProvider);
		builder.Services.AddSingleton<ILocalFileIO>(new LocalFileIO(FileSystem.AppDataDirectory));
#endif
		builder.Services.AddSingleton<IUserDialogs>(UserDialogs.Instance);
		var logger = serilogProvider.GetLogger<App>();
        // On a crash the error is logged and the log is flushed before the process goes down.
        // It is not marked handled, so the Android runtime still ends the app.
#if ANDROID
        AndroidEnvironment.UnhandledExceptionRaiser += (s, e) =>
		{
            logger.Error("Crash", e.Exception);
			serilogProvider.CloseAndFlush();
            e.Handled = false;
        };
#else
		AppDomain.CurrentDomain.UnhandledException += (s, e) =>
		{
			logger.Error("Crash", e.ExceptionObject as Exception);
			serilogProvider.CloseAndFlush();
		};
#endif
		// The controller is reached at this address and port on the local Wi-Fi link (settings whose
		// defaults are the controller's fixed address), with a 4000 ms timeout per connection attempt.
		var addresses = new List<TcpDeviceConnectionInfo>
		{
			new TcpDeviceConnectionInfo()
			{
				Address = Preferences.Default.Get("ControllerAddress", "192.168.5.1"),
				Port = Preferences.Default.Get("ControllerPort", 2000),
				Timeout = TimeSpan.FromMilliseconds(4000)
			}
		};
		// The connection manager shares the same log provider and poll factory that are registered
		// above, so its background polling and logging use the same singletons as the rest of the
		// app.
		var deviceConnectionManager = new TcpDeviceConnectionManager(serilogProvider, new SocketFactory(), addresses, backgroundPollFactory);
		var deviceConnection = deviceConnectionManager.MainDeviceConnection;
        builder.Services.AddSingleton((IBaseDeviceConnectionManager)deviceConnectionManager);
        builder.Services.AddSingleton(deviceConnection);
		// Every parameter group below is taken from this one container and registered as its own
		// singleton, so views that resolve a group all share one instance bound to the main device
		// connection.
		var parameterContainer = new MasterParameterContainer(_deviceWrapper, deviceConnection);
        builder.Services.AddSingleton(parameterContainer);
        builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IMainParameter>(ContainerId.MainScreen));
        builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IDiagnosticParameter>(ContainerId.Diagnostics));
		builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IUserPresetParameter>(ContainerId.Preset));
		builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IManualControlParameter>(ContainerId.ManualControl));
		builder.Services.AddSingleton(parameterContainer.GetParameterContainer<ICalibrationParameter>(ContainerId.Calibration));
        builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IRestrictedParameter>(ContainerId.Restricted));
		builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IErrorParameter>(ContainerId.Error));
		builder.Services.AddSingleton(parameterContainer.GetParameterContainer<IFileParameter>(ContainerId.File));

		builder.Services.AddSingleton<IVelmezoSavedProperties, VelmezoSavedProperties>();
		builder.Services.AddSingleton<IParsingEngine, ParsingEngine>();
		builder.Services.AddSingleton<ISendingEngine, SendingEngine>();
        // Timeouts are in milliseconds: a 5 s response timeout, retries every 5 s, and 10 s per
        // connection attempt while reprogramming firmware.
        var reprogrammer = new Reprogrammer(serilogProvider, responseTimeout:5000, connectionRetryTimeout:5000, connectionAttemptTimeout:10000, connectionRetryDelay:5000);
		builder.Services.AddSingleton<IReprogrammer>(reprogrammer);
		builder.Services.AddSingleton<IPresetsFile, PresetFile>();
		builder.Services.AddSingleton<IFileService, FileService>();
		builder.Services.AddSingleton<IControllerFileIO, ControllerFileIO>();
		builder.Services.AddSingleton<ICrcFileService, CrcFileService>();
		builder.Services.AddSingleton<ICheckVersionService, CheckVersionService>();
		builder.Services.AddSingleton<IFaultCollectionProvider, FaultCollectionProvider>();
        builder.Services.AddSingleton(Connectivity.Current);
		builder.Services.AddSingleton<IHasInternetService, HasInternetService>();
		builder.Services.AddSingleton<IDiagnosticsEmailer, DiagnosticEmailer>();
        builder.Services.AddSingleton(VersionTracking.Default);
		builder.Services.AddSingleton<AppShell>();
		builder.Services.AddSingleton<AppShellViewModel>();
		return builder;
	}
	private static MauiAppBuilder RegisterPages(this MauiAppBuilder builder)
	{
		var assembly = typeof(MauiProgram).Assembly;
		// BasePage itself and abstract pages are left out; every concrete page is registered as a
		// singleton, so each page keeps its state for the life of the app.
		var pages = assembly.GetTypes().Where(x => !x.IsAbstract && x != typeof(BasePage) &&  x.IsAssignableTo(typeof(BasePage)));
		foreach(var page in pages)
		{
			builder.Services.AddSingleton(page);
		}
		// The three base view model types are excluded by name, so every concrete class deriving
		// from any of them is registered, each as a singleton.
		var viewModelPages = assembly.GetTypes()
			.Where(x => !x.IsAbstract && x != typeof(BaseViewModel) && x != typeof(BaseViewModelRecipient) && x != typeof(NavigationAwareBaseViewModel) && (x.IsAssignableTo(typeof(BaseViewModel)) || x.IsAssignableTo(typeof(BaseViewModelRecipient)) || x.IsAssignableTo(typeof(NavigationAwareBaseViewModel)))).ToList();
		foreach(var viewModelPage in viewModelPages)
		{
			builder.Services.AddSingleton(viewModelPage);
		}
		return builder;
	}

	/// <summary>
	/// Registers a page and view model as transient, so each resolve builds new instances, unlike
	/// the singletons registered by RegisterPages.
	/// </summary>
	private static IServiceCollection AddPage<TPage, TViewModel>(this IServiceCollection services) where TPage : BasePage where TViewModel : BaseViewModel
	{
		services.AddTransient<TPage>();
		services.AddTransient<TViewModel>();
		return services;
	}
	/// <summary>
	/// Only the route is registered here; the popup and view model types are not added to the
	/// services.
	/// </summary>
	private static IServiceCollection AddPopup<TPopup, TViewModel>(this IServiceCollection services, string name) where TPopup : BasePopup where TViewModel : BaseViewModel
	{
		Routing.RegisterRoute(name, typeof(TPopup));
		return services;
	}
}
