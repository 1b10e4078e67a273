/*
 * Builds the application's Shell. The constructor loads the XAML-defined shell layout, attaches
 * the injected view model as its binding context, and then registers a long list of page types as
 * named routes. Each route name is the page's class name taken with nameof, so navigation code can
 * target a page by that same string, and renaming a class updates both sides together.
 * Registration writes into the static Routing table, so the routes apply to the whole app rather
 * than only to this shell instance.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.About.Pages;
using TormeVan.Maui.Features.Archive.Pages;
using TormeVan.Maui.Features.Attributions.Pages;
using TormeVan.Maui.Features.BinOperations.Pages;
using TormeVan.Maui.Features.Calibration.Pages;
using TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;
using TormeVan.Maui.Features.CloudSync.Pages;
using TormeVan.Maui.Features.Controller.Pages;
using TormeVan.Maui.Features.CropOperations.Pages;
using TormeVan.Maui.Features.Diagnostics.Pages;
using TormeVan.Maui.Features.FieldOperations.Pages;
using TormeVan.Maui.Features.Imports.Pages;
using TormeVan.Maui.Features.PendingOperations.Pages;
using TormeVan.Maui.Features.SelectOfflineCart.Pages;
using TormeVan.Maui.Features.TruckOperations.Pages;
using Velmezo.SyvofenApp.Maui.Features.Calibration.Pages;
using Velmezo.SyvofenApp.Maui.Features.Diagnostics.Pages;
using TormeVan.Maui.Features.UnloadOperations.Pages;
using RenviRio.Protocol.Parameters;
using TormeVan.Maui.Features.Joystick.Pages;
using TormeVan.Maui.Features.GeneralSettings.Pages;
using CommunityToolkit.Maui.Behaviors;

namespace TormeVan.Maui;
/// <summary>
/// Main app shell
/// </summary>
public partial class AppShell : Shell
{
	/// <summary>
	/// Initializes a new instance of the <see cref="AppShell"/> class.
	/// </summary>
	public AppShell(AppShellViewModel vm)
	{
		// The XAML elements have to exist first; assigning BindingContext afterwards lets their
		// bindings resolve against the view model as soon as it is set.
		InitializeComponent();
		// The view model arrives through the constructor, so whoever creates the shell supplies
		// it, and every binding in the shell's XAML reads from this object.
		BindingContext = vm;

		// Each call pairs a string key with a page Type, and navigating to that key later makes
		// the framework create a page of that type. All registrations finish before the
		// constructor returns.
		Routing.RegisterRoute(nameof(BlankPage), typeof(BlankPage));

		Routing.RegisterRoute(nameof(SelectCropPage), typeof(SelectCropPage));

		// The unload filter, select and form pages are separate routes, so each step of the unload
		// flow can be navigated to on its own.
		Routing.RegisterRoute(nameof(UnloadFilterPage), typeof(UnloadFilterPage));
		Routing.RegisterRoute(nameof(UnloadSelectPage), typeof(UnloadSelectPage));

		// The three truckload pages share a subject but need three entries, because each route
		// name maps to exactly one page type.
		Routing.RegisterRoute(nameof(TruckloadSelectPage), typeof(TruckloadSelectPage));
		Routing.RegisterRoute(nameof(TruckloadSelectForUnloadPage), typeof(TruckloadSelectForUnloadPage));
		Routing.RegisterRoute(nameof(TruckloadViewForTruckPage), typeof(TruckloadViewForTruckPage));

		Routing.RegisterRoute(nameof(UnloadFormPage), typeof(UnloadFormPage));


		// Selection pages and their entry forms are registered side by side. The order of these
		// calls has no effect, since each key is independent.
		Routing.RegisterRoute(nameof(SelectFieldPage), typeof(SelectFieldPage));
		Routing.RegisterRoute(nameof(ClientFormPage), typeof(ClientFormPage));
		Routing.RegisterRoute(nameof(CropFormPage), typeof(CropFormPage));

		Routing.RegisterRoute(nameof(SelectTruckPage), typeof(SelectTruckPage));
		Routing.RegisterRoute(nameof(FarmFormPage), typeof(FarmFormPage));
		Routing.RegisterRoute(nameof(FieldFormPage), typeof(FieldFormPage));
		Routing.RegisterRoute(nameof(TruckFormPage), typeof(TruckFormPage));

		// Bin pages are grouped with the Wi-Fi setup and reprogramming screens that follow them.
		Routing.RegisterRoute(nameof(SelectBinPage), typeof(SelectBinPage));
		Routing.RegisterRoute(nameof(BinFormPage), typeof(BinFormPage));
		Routing.RegisterRoute(nameof(WifiSetupPage), typeof(WifiSetupPage));
		Routing.RegisterRoute(nameof(ReprogrammingPage), typeof(ReprogrammingPage));
		Routing.RegisterRoute(nameof(BinTransfersPage), typeof(BinTransfersPage));
		Routing.RegisterRoute(nameof(BinTransfersFormPage), typeof(BinTransfersFormPage));
		Routing.RegisterRoute(nameof(BinTransferSummaryPage), typeof(BinTransferSummaryPage));
		// Diagnostics pages come from a different namespace than most features, but they register
		// the same way.
		Routing.RegisterRoute(nameof(SendDiagnosticsPage), typeof(SendDiagnosticsPage));
		Routing.RegisterRoute(nameof(ParameterReadingDiagnosticsPage), typeof(ParameterReadingDiagnosticsPage));

		// Every calibration screen needs its own line here. A new screen without one cannot be
		// reached by its route name.
		Routing.RegisterRoute(nameof(WeightCalibrationPage), typeof(WeightCalibrationPage));
		Routing.RegisterRoute(nameof(AngleSensorCalibrationPreviewPage), typeof(AngleSensorCalibrationPreviewPage));
		Routing.RegisterRoute(nameof(AngleSensorCalibrationSummaryPage), typeof(AngleSensorCalibrationSummaryPage));
		Routing.RegisterRoute(nameof(FoldSensorCalibrationPage), typeof(FoldSensorCalibrationPage));
		Routing.RegisterRoute(nameof(PivotSensorCalibrationPage), typeof(PivotSensorCalibrationPage));
		Routing.RegisterRoute(nameof(GateSensorCalibrationPage), typeof(GateSensorCalibrationPage));
		Routing.RegisterRoute(nameof(SpoutZSensorCalibrationPage), typeof(SpoutZSensorCalibrationPage));
		Routing.RegisterRoute(nameof(OutputsCalibrationPage), typeof(OutputsCalibrationPage));
		Routing.RegisterRoute(nameof(LimitsCalibrationPage), typeof(LimitsCalibrationPage));
		Routing.RegisterRoute(nameof(AutoControlsCalibrationPage), typeof(AutoControlsCalibrationPage));
		Routing.RegisterRoute(nameof(SteerLockCalibrationPage), typeof(SteerLockCalibrationPage));
		Routing.RegisterRoute(nameof(LoadCellCalibrationPage), typeof(LoadCellCalibrationPage));
		Routing.RegisterRoute(nameof(WheelCalibrationPage), typeof(WheelCalibrationPage));
		Routing.RegisterRoute(nameof(PtoCalibrationPage), typeof(PtoCalibrationPage));

		// Import pages: one for CSV files and one named for another data source.
		Routing.RegisterRoute(nameof(CsvFileImportPage), typeof(CsvFileImportPage));
		Routing.RegisterRoute(nameof(RallaRiaImportPage), typeof(RallaRiaImportPage));


		// The archive menu and the weights archive with its filter form each get their own route.
		Routing.RegisterRoute(nameof(ArchiveMenuPage), typeof(ArchiveMenuPage));
		Routing.RegisterRoute(nameof(WeightsArchivePage), typeof(WeightsArchivePage));
		Routing.RegisterRoute(nameof(WeightsArchiveFilterPage), typeof(WeightsArchiveFilterPage));

		Routing.RegisterRoute(nameof(SetLoggingPage), typeof(SetLoggingPage));
		Routing.RegisterRoute(nameof(RestoreControllerPage), typeof(RestoreControllerPage));

		// The parameter restore page is kept separate from the controller restore page registered
		// just above.
		Routing.RegisterRoute(nameof(RestoreParameterPage), typeof(RestoreParameterPage));

		// Cloud, legal and informational pages reachable from menus.
		Routing.RegisterRoute(nameof(CloudRegistrationPage), typeof(CloudRegistrationPage));
		Routing.RegisterRoute(nameof(AttributionsPage), typeof(AttributionsPage));
		Routing.RegisterRoute(nameof(PendingOperationsPage), typeof(PendingOperationsPage));
		Routing.RegisterRoute(nameof(UpdateAndManualPage), typeof(UpdateAndManualPage));
		Routing.RegisterRoute(nameof(TermsAndConditionsPage), typeof(TermsAndConditionsPage));

		// Compartment editing, cloud sync and offline cart selection.
		Routing.RegisterRoute(nameof(EditCompartmentPage), typeof(EditCompartmentPage));
		Routing.RegisterRoute(nameof(CloudSyncPage), typeof(CloudSyncPage));
		Routing.RegisterRoute(nameof(SelectOfflineCartPage), typeof(SelectOfflineCartPage));

		// ControllerPage is registered last. Like the others, it can only be reached by route name
		// once this call has run.
		Routing.RegisterRoute(nameof(ControllerPage), typeof(ControllerPage));
	}
}
