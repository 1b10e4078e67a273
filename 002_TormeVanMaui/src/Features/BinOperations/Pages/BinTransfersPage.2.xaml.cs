using CommunityToolkit.Mvvm.ComponentModel;
using TormeVan.Maui.Features.BinOperations.TemplateSelectors;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Farm;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransfersPage : BasePage
{
    /// <summary>
    /// Dependencies are injected by the container; the timer and view model go to BasePage, which
    /// owns them, and the page keeps the other services for its own use.
    /// </summary>
    public BinTransfersPage(IPageServices pageServices,
        ILogger<BinTransfersPage> logger,
        Brokers.IDbOperationsBroker dbOperationsBroker,
        Core.Services.ILiveDataAccessService liveDataAccessService,
        Core.Services.IGeoService geoService,
        VelmezoCloud.Services.IVelmezoCloudService velmezoCloudService,
        IDispatcherTimer dispatcherTimer,
        BinTransfersPageViewModel viewModel) : base(pageServices, dispatcherTimer, viewModel)
    {
        isTimerOperationRunning = false;

        PageServices = pageServices;

        this.logger = logger;
        DbOperationsBroker = dbOperationsBroker;
        LiveDataAccessService = liveDataAccessService;
        GeoService = geoService;
        VelmezoCloudService = velmezoCloudService;

        // InitializeComponent comes last so the services are assigned before the XAML is loaded.
        InitializeComponent();
    }

    #region Private Methods

    /// <summary>
    /// Left empty on purpose, so this page subscribes to no messages.
    /// </summary>
    protected override void OnPageMessagingInitialize()
    {

    }

    #endregion
}
