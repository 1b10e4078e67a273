using Acr.UserDialogs;

#if ANDROID
using AndroidX.AppCompat.Widget;
#endif

using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Messaging;

using Common.Logging;
using Common.Tools;

using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.Utils.Services;

using TormeVan.Cloud.Models;
using TormeVan.Cloud.RestClient;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.Converters;
using TormeVan.Common.SavedProperties;
using TormeVan.Common.Services;
using TormeVan.Core;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.CartIds;
using TormeVan.Core.Communication;
using TormeVan.Core.DataModels.Faults;
using TormeVan.Core.Email;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Operations.FarmInfoObject;
using TormeVan.Core.Operations.Runners;
using TormeVan.Core.Operations.Transfer;
using TormeVan.Core.Operations.Uef;
using TormeVan.Core.OAuthProviders;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.MasterdataFileCrc;
using TormeVan.Parameters.ControllerDateTime;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Parameters.EepromCrcData;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.Logging;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineHours;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.MasterMode;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.MemoryControl;
using TormeVan.Parameters.SmartFilterResult;
using TormeVan.Parameters.StoredParameters;
using TormeVan.Parameters.UnloadWeightChange;
using TormeVan.Parameters.WifiSettings;


using RenviRio.FileOperations;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.Protocol;
using RenviRio.Reprogramming;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
#if ANDROID
using Microsoft.Maui.Controls.Compatibility.Hosting;
#endif
using Microsoft.Maui.Handlers;

using MR.Gestures;

using Newtonsoft.Json;

using Plugin.Maui.Audio;

using SkiaSharp.Views.Maui.Controls.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace TormeVan.Maui
{
    public static class MauiProgram
    {
        private static IFormsDevice _deviceWrapper;

        public static MauiApp CreateMauiApp()
        {
            // Inizialize Android Modals
#if ANDROID
            UserDialogs.Init(() => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
            AllowMultiLineTruncationOnAndroid();
#endif
            var builder = MauiApp.CreateBuilder();
            // Runs before the builder chain. A missing settings resource throws here and stops app
            // start-up before any service is registered.
            LoadPusherSettings(builder.Services);
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .ConfigureEssentials(essentials => { essentials.UseVersionTracking(); })
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that XAML uses as FontFamily.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("fa-solid-900.otf", "FontAwesomeSolid");
                })
                .ConfigureMRGestures()
                .UseSkiaSharp()
#if ANDROID
                .UseMauiCompatibility()
#endif
                .RegisterServices()
                .RegisterPages()
                .ConfigureMauiHandlers(handlers =>
                {
                });
            // All registrations above are fixed once Build runs. Services added after this point
            // are not seen.
            return builder.Build();
        }

        /// <summary>
        /// Registers platform services, the controller connection, the parameter channels and the
        /// app services. It returns the builder so the calls can be chained in CreateMauiApp.
        /// </summary>
        private static MauiAppBuilder RegisterServices(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IAppInfo>(AppInfo.Current);
            builder.Services.AddSingleton<IPreferences>(Preferences.Default);
            builder.Services.AddSingleton<ISecureStorage>(SecureStorage.Default);
            // The weak-reference messenger does not keep recipients alive, so pages and view
            // models that are no longer referenced can still be collected.
            builder.Services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
            builder.Services.AddSingleton(AudioManager.Current);
            // Kept in a static field so that the same wrapper is both registered in DI and handed
            // to the master parameter container.
            _deviceWrapper = new DeviceWrapper();
            builder.Services.AddSingleton(_deviceWrapper);
            builder.Services.AddSingleton(VersionTracking.Default);
            builder.Services.AddSingleton<IPusherService, PusherService>();
            // Registers CloudApiService as a typed HttpClient consumer. Each resolve gets a client
            // from the shared handler pool.
            builder.Services.AddHttpClient<ICloudApiService, CloudApiService>();
            builder.Services.AddSingleton<IHasInternetService, HasInternetService>();
            // Kept in a local so that the same poll factory instance is passed to the connection
            // manager and registered in DI.
            var pollThreadFactory = new global::Common.Tools.Background.BackgroundThreadPollFactory();
            builder.Services.AddSingleton<global::Common.Tools.Background.IBackgroundPollFactory>((global::Common.Tools.Background.IBackgroundPollFactory)pollThreadFactory);

            // Fallback provider with a relative log folder. It is used for the startup banner when
            // Android reports no external files directory.
            SeriLogProvider logProvider = new SeriLogProvider("App_Logs");
#if ANDROID
            string dir = global::Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath;
#else
            string dir = FileSystem.AppDataDirectory;
#endif
            // ILogProvider and ILocalFileIO are registered only when the external files directory
            // exists. Logs then go under Velmezo_SyvoFen/App_Logs inside it.
            if (dir != null)
            {
                logProvider = new SeriLogProvider(Path.Combine(dir, "Velmezo_SyvoFen", "App_Logs"));
                builder.Services.AddSingleton<global::Common.Tools.ILogProvider>(logProvider);
                builder.Services.AddSingleton<ILocalFileIO>(new LocalFileIO(dir));
            }

            // UserDialogs.Init has already run at the start of CreateMauiApp, so Instance is ready
            // to register here.
            builder.Services.AddSingleton<IUserDialogs>(UserDialogs.Instance);

            ILog logger = logProvider.GetLogger<App>();
            logger.Info("");
            logger.Info("-----------------------------------------------------------------");
            logger.Info("    Running Application: Jaltaro's SyvoFen App");
            logger.Info("-----------------------------------------------------------------");
            logger.Info("");

            // The list holds one controller endpoint, and a connection attempt to it is given a
            // 4-second timeout.
            var deviceConnectionInformation = new List<TcpDeviceConnectionInfo> { new TcpDeviceConnectionInfo() { Address = Preferences.Default.Get("ControllerAddress", "192.168.5.1"), Port = Preferences.Default.Get("ControllerPort", 2000), Timeout = TimeSpan.FromSeconds(4) } };
            var deviceConnectManager = new TcpDeviceConnectionManager
                (logProvider, new SocketFactory(PlatformSocketType.Default),
                    deviceConnectionInformation, pollThreadFactory, false, 1000);
            // This single connection is shared by the parameter container and the result listener,
            // so all controller traffic goes over one link.
            IDeviceConnection mainConnection = deviceConnectManager.MainDeviceConnection;
            builder.Services.AddSingleton<IBaseDeviceConnectionManager>(deviceConnectManager);
            builder.Services.AddSingleton(mainConnection);

            //Parameters
            builder.Services.AddSingleton<IVelmezoSavedProperties, VelmezoSavedProperties>();

            // All parameter containers below are taken from this one master container and
            // registered as ready-made instances. DI hands out the same objects the master
            // container owns, bound to the main connection.
            MasterParameterContainer mainParameterContainer = new MasterParameterContainer(_deviceWrapper, mainConnection);
            builder.Services.AddSingleton<IPermissionService, PermissionService>();
            builder.Services.AddSingleton(mainParameterContainer);
            builder.Services.AddSingleton<IOperationModeManager, OperationModeManager>();
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMachineSensorReadingParameter>(ContainerId.MachineSensorReading));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMachineStatusParameter>(ContainerId.MachineStatus));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMerlinWeightParameter>(ContainerId.MerlinWeight));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMerlinSettingsParameter>(ContainerId.MerlinSettings));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IModeKeyParameter>(ContainerId.ModeKey));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IModeRefreshParameter>(ContainerId.ModeRefresh));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<ISetControllerFarmInfo>(ContainerId.SetControllerFarmInfo));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IJoystickControlParameter>(ContainerId.Joystick));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IJoystickStatusesParameter>(ContainerId.JoystickStatus));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IUnloadDetectedParameter>(ContainerId.UnloadDetected));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IUnloadWeightChangeParameter>(ContainerId.UnloadWeightChange));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<ISmartFilterResultParameter>(ContainerId.SmartFilterResult));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMachineControlParameter>(ContainerId.MachineControl));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IWifiParameter>(ContainerId.Wifi));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<ICartParameter>(ContainerId.Cart));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMemoryControlParameter>(ContainerId.MemoryControl));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IEepromCrcDataParameter>(ContainerId.EepromCrcData));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<IMachineHoursParameter>(ContainerId.MachineHours));
            builder.Services.AddSingleton(mainParameterContainer.GetParameterContainer<ILoggingParameter>(ContainerId.LoggingControl));
            // CurrentControllerFarmInfo comes from the extended container lookup, unlike the other
            // parameter channels.
            builder.Services.AddSingleton(
                    mainParameterContainer.GetExtendedParameterContainer<ICurrentControllerFarmInfoParameter>(
                        ContainerId
                            .CurrentControllerFarmInfo));
            builder.Services.AddSingleton(
                mainParameterContainer.GetParameterContainer<IControllerFileCrcParameter>(
                    ContainerId.ControllerFileCrc));
            builder.Services.AddSingleton(
                mainParameterContainer.GetParameterContainer<IControllerDateTimeParameter>(
                    ContainerId.ControllerDateTime));
            builder.Services.AddSingleton(
                mainParameterContainer.GetParameterContainer<IStoredParameterControl>(
                    ContainerId.StoredParameters));
            // One listener instance is registered under each result-listener interface below.
            // Every consumer therefore resolves the same object, listening on the main connection.
            ParameterResultListener resultListener = new ParameterResultListener(mainConnection);

            builder.Services.AddSingleton<IAngleCalibrateResultListener>(resultListener);
            builder.Services.AddSingleton<ISetReverseFoldSensorResultListener>(resultListener);
            builder.Services.AddSingleton<ISetReverseGateSensorResultListener>(resultListener);
            builder.Services.AddSingleton<ISetReversePivotSensorResultListener>(resultListener);
            builder.Services.AddSingleton<ISetReverseSpoutZSensorResultListener>(resultListener);
            builder.Services.AddSingleton<ISetSpoutZHardStopsResultListener>(resultListener);
            builder.Services.AddSingleton<ISetAutomaticControlsDisabledResultListener>(resultListener);
            builder.Services.AddSingleton<IMasterModeKeyResultListener>(resultListener);
            builder.Services.AddSingleton<ILastUnloadValueService, LastUnloadValueService>();
            builder.Services.AddSingleton<IToaster, Toaster>();
            builder.Services.AddSingleton<IParsingEngine, ParsingEngine>();
            builder.Services.AddSingleton<ISendingEngine, SendingEngine>();
            builder.Services.AddSingleton<IReprogrammer>(
                new Reprogrammer(logProvider, 5000, 5000, 10000, 5000));
            builder.Services.AddSingleton<IPendingOperationManager, PendingOperationManager>();
            builder.Services.AddSingleton<IActiveFarmObjects, ActiveFarmObjects>();
            builder.Services.AddSingleton<IOperationModeManager, OperationModeManager>();
            builder.Services.AddSingleton<IViewOnlyFileUpdateCheckerService, ViewOnlyFileUpdateCheckerService>();
            builder.Services.AddSingleton<IMasterDataManager, MasterDataManager>();
            builder.Services.AddSingleton<IFaultCollectionProvider, FaultCollectionProvider>();
            builder.Services.AddSingleton<IWifiInfo, TormeVan.Wrappers.WifiInfo>();
            builder.Services.AddSingleton<ICloudReportRestService, CloudReportRestService>();
            builder.Services.AddSingleton<IReportSender, ReportSender>();
            builder.Services.AddSingleton<IRequestSender, RequestSender>();
            builder.Services.AddSingleton<ICrcFileService, CrcFileService>();
            builder.Services.AddSingleton<IFileService, FileService>();
            builder.Services.AddSingleton<IControllerFileIO, ControllerFileIO>();
            builder.Services.AddSingleton<IMasterDataFolder, MasterDataFolder>();
            builder.Services.AddSingleton<IMasterDataFileIO, MasterDataFileIO>();
            builder.Services.AddSingleton<IMasterDataSyncer, MasterDataSyncer>();
            builder.Services.AddSingleton<ICheckVersionService, CheckVersionService>();
            builder.Services.AddSingleton<IFaultCollectionProvider, FaultCollectionProvider>();
            builder.Services.AddSingleton<IConnectivity>(Microsoft.Maui.Networking.Connectivity.Current);
            builder.Services.AddSingleton<IHasInternetService, HasInternetService>();
            builder.Services.AddSingleton<IDiagnosticsEmailer, DiagnosticEmailer>();
            builder.Services
                .AddSingleton<IAttemptsAndDelayConfiguration, AttemptsAndDelayConfiguration>();
            builder.Services.AddSingleton<IWeightConverter, WeightConverter>();
            builder.Services.AddSingleton<IUnitSettings, UnitSettings>();
            builder.Services.AddSingleton<IDigitalDisplayService, DigitalDisplayService>();
            builder.Services.AddSingleton<IArchiveDataManager, ArchiveDataManager>();
            builder.Services.AddSingleton<IVelmezoSerializer, VelmezoSerializer>();
            builder.Services.AddSingleton<IClearActiveDataService, ClearActiveDataService>();
            builder.Services.AddSingleton<IArchiveFileIOService, ArchiveFileIoService>();
            builder.Services.AddSingleton<IArchiveService, ArchiveService>();
            builder.Services.AddSingleton<IGetArchiveService, GetArchiveService>();
            builder.Services.AddSingleton<IArchiveConnectionValidator, ArchiveConnectionValidator>();
            builder.Services.AddSingleton<IArchivePendingOperationQueuer, ArchivePendingOperationQueuer>();
            builder.Services.AddSingleton<ICreateArchiveService, CreateArchiveService>();
            builder.Services.AddSingleton<IPageNavigationService, TormeVan.Services.PageNavigationService>();
            builder.Services.AddSingleton<IPurgeControllerLogFilesService, PurgeControllerLogFilesService>();
            builder.Services.AddSingleton<IServiceResolver, ServiceResolver>();
            builder.Services.AddSingleton<IUnloadNameUpdaterService, UnloadNameUpdaterService>();
            // Operations
            builder.Services.AddSingleton<IBinOperations, BinOperations>();
            builder.Services.AddSingleton<ICropOperations, CropOperations>();
            builder.Services.AddSingleton<IOffsetOperations, OffsetOperations>();
            builder.Services.AddSingleton<IFieldOperations, FieldOperations>();
            builder.Services.AddSingleton<ITruckOperations, TruckOperations>();
            builder.Services.AddSingleton<IClientOperations, ClientOperations>();
            builder.Services.AddSingleton<IFarmOperations, FarmOperations>();
            builder.Services.AddSingleton<IFarmOperationRunner, FarmOperationRunner>();
            builder.Services.AddSingleton<ITransferOperations, TransferOperations>();
            builder.Services.AddSingleton<ITransferOperationRunner, TransferOperationRunner>();
            builder.Services.AddSingleton<IUefOperations, UefOperations>();
            builder.Services.AddSingleton<IUefOperationRunner, UefOperationRunner>();
            builder.Services.AddSingleton<IOperationRunner, OperationRunner>();
            builder.Services.AddSingleton<ICartIds, CartIds>();
            builder.Services.AddSingleton<IFarmObjectFilterService, FarmObjectFilterService>();
            builder.Services.AddSingleton<IFarmObjectSortService, FarmObjectSortService>();
            builder.Services.AddSingleton<IGuidConverterService, GuidConverterService>();
            builder.Services.AddSingleton<IFailedDeserializeService, FailedDeserializeService>();
            builder.Services.AddSingleton<IUefPurgeService, UefPurgeService>();
            builder.Services.AddSingleton<IImportProvider, RallaRiaImportProvider>();
            builder.Services.AddSingleton<IImportService, CsvImportService>();

            builder.Services.AddSingleton<ICloudRestService, SyvofenCloudRestService>();
            builder.Services.AddSingleton<ITransformerService, SyvofenCloudTransformationService>();
            builder.Services.AddSingleton<IRestClient, SyvofenCloudRestClient>();
            builder.Services.AddSingleton<ISyncToCloudService, SyncToCloudService>();
            builder.Services.AddSingleton<AppShell>();
            builder.Services.AddSingleton<AppShellViewModel>();
            builder.Services.AddSingleton<IImportProvider, RallaRiaImportProvider>();
            builder.Services.AddSingleton<IImportService, CsvImportService>();
            builder.Services.AddSingleton<AppShell>();
            builder.Services.AddSingleton<AppShellViewModel>();
            builder.Services.AddSingleton<BasePageService>();


            return builder;
        }

        /// <summary>
        /// Binds the PusherSettings section of the embedded production settings file to
        /// CloudSettings for options injection.
        /// </summary>
        private static void LoadPusherSettings(IServiceCollection services)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Embedded resource names are the default namespace plus the file name joined with
            // dots, so renaming the file or namespace breaks this lookup.
            var resourceName = "TormeVan.Maui.appsettings.production.json";

            // Throws FileNotFoundException when the resource is absent, instead of returning a
            // null stream to the configuration builder.
            using var serviceStream = assembly.GetManifestResourceStream(resourceName)
                ?? throw new FileNotFoundException("Embedded resource '" + resourceName + "' not found.");

            var configuration = new ConfigurationBuilder().AddJsonStream(serviceStream).Build();

            services.Configure<CloudSettings>(configuration.GetSection("PusherSettings"));
        }

        /// <summary>
        /// Runs before the builder is created, so every label handler made later picks up the extra
        /// mappings.
        /// </summary>
#if ANDROID
        private static void AllowMultiLineTruncationOnAndroid()
        {
            // AppendToMapping runs after the stock LineBreakMode mapping, so the line limit is
            // applied again once the stock handler has set ellipsizing.
            LabelHandler.Mapper.AppendToMapping("LineBreakMode", (handler, label) =>
            {
                ApplyMaxLines((LabelHandler)handler, label);
            });


            // The same step is hooked to MaxLines too. The two properties can change in either
            // order, and each change must end with the limit in place.
            LabelHandler.Mapper.AppendToMapping("MaxLines", (handler, label) =>
            {
                ApplyMaxLines((LabelHandler)handler, label);
            });
        }
#endif

        /// <summary>
        /// Scans this assembly for page and view model types and registers each one as transient.
        /// </summary>
        private static MauiAppBuilder RegisterPages(this MauiAppBuilder builder)
        {
            // Every concrete page type deriving from BasePage is registered. BasePage itself and
            // abstract pages are skipped because they are not meant to be resolved as pages.
            // Transient lifetime gives each navigation a fresh page.
            foreach (var view in typeof(MauiProgram).Assembly.GetTypes().Where(view => !view.IsAbstract && view != typeof(BasePage) && view.IsAssignableTo(typeof(BasePage))))
            {
                builder.Services.AddTransient(view);
            }
            // Same rule for view models, so a page and its view model are both new on each resolve
            // and share no state with earlier visits.
            foreach (var vm in typeof(MauiProgram).Assembly.GetTypes().Where(vm => !vm.IsAbstract && vm != typeof(BasePageViewModel) && vm.IsAssignableTo(typeof(BasePageViewModel))).ToList())
            {
                builder.Services.AddTransient(vm);
            }
            return builder;
        }

        /// <summary>
        /// Registers one page and view model pair with the same transient lifetime that the scan in
        /// RegisterPages uses.
        /// </summary>
        private static IServiceCollection AddPage<TPage, TViewModel>(this IServiceCollection services) where TPage : BasePage where TViewModel : BasePageViewModel
        {
            services.AddTransient<TPage>();
            services.AddTransient<TViewModel>();

            return services;
        }

        /// <summary>
        /// Copies the label's MaxLines value onto the native Android TextView.
        /// </summary>
#if ANDROID
        internal static void ApplyMaxLines(LabelHandler handler, Microsoft.Maui.ILabel label)
        {
            AppCompatTextView platformView = handler.PlatformView;
            // Only labels that tail-truncate and have MaxLines set are touched. The -1 check skips
            // labels left at the default MaxLines value, which means no line limit was chosen.
            if (label is Microsoft.Maui.Controls.Label formsLabel && platformView.Ellipsize == global::Android.Text.TextUtils.TruncateAt.End && formsLabel.MaxLines != -1)
            {
                platformView.SetMaxLines(formsLabel.MaxLines);
            }
        }
#endif
    }
}
