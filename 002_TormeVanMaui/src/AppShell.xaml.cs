using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.About.Pages;
//PREVIEW using TormeVan.Maui.Features.Archive.Pages;
using TormeVan.Maui.Features.Attributions.Pages;
//PREVIEW using TormeVan.Maui.Features.BinOperations.Pages;
//PREVIEW using TormeVan.Maui.Features.Calibration.Pages;
//PREVIEW using TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;
using TormeVan.Maui.Features.CloudSync.Pages;
using TormeVan.Maui.Features.Controller.Pages;
//PREVIEW using TormeVan.Maui.Features.CropOperations.Pages;
//PREVIEW using TormeVan.Maui.Features.Diagnostics.Pages;
//PREVIEW using TormeVan.Maui.Features.FieldOperations.Pages;
using TormeVan.Maui.Features.Imports.Pages;
//PREVIEW using TormeVan.Maui.Features.PendingOperations.Pages;
using TormeVan.Maui.Features.SelectOfflineCart.Pages;
//PREVIEW using TormeVan.Maui.Features.TruckOperations.Pages;
//PREVIEW using Velmezo.SyvofenApp.Maui.Features.Calibration.Pages;
//PREVIEW using Velmezo.SyvofenApp.Maui.Features.Diagnostics.Pages;
//PREVIEW using TormeVan.Maui.Features.UnloadOperations.Pages;
using RenviRio.Protocol.Parameters;
using TormeVan.Maui.Features.Joystick.Pages;
//PREVIEW using TormeVan.Maui.Features.GeneralSettings.Pages;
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
		// Builds the XAML tree first. The bindings it declares are typed against AppShellViewModel
		// through x:DataType and only get a source once BindingContext is assigned on the next
		// line.
		InitializeComponent();
		// The EventToCommandBehavior copies this context through its x:Reference binding, so
		// LoadedCommand can only run once this assignment has happened. ShellEnabled,
		// IsConnectedAsMaster and the platform flags decide which flyout items are visible.
		BindingContext = vm;

		// Route names come from nameof, so renaming a page class also renames its route, and any
		// navigation call that spells the route as a literal string stops resolving. This page is
		// also the content of the flyout item whose Route is "BlankPage" in the XAML. Registering
		// it here lets it be pushed as a detail page as well.
		Routing.RegisterRoute(nameof(BlankPage), typeof(BlankPage));

//PREVIEW 		Routing.RegisterRoute(nameof(SelectCropPage), typeof(SelectCropPage));

//PREVIEW 		Routing.RegisterRoute(nameof(UnloadFilterPage), typeof(UnloadFilterPage));
//PREVIEW 		Routing.RegisterRoute(nameof(UnloadSelectPage), typeof(UnloadSelectPage));

//PREVIEW 		Routing.RegisterRoute(nameof(TruckloadSelectPage), typeof(TruckloadSelectPage));
//PREVIEW 		Routing.RegisterRoute(nameof(TruckloadSelectForUnloadPage), typeof(TruckloadSelectForUnloadPage));
//PREVIEW 		Routing.RegisterRoute(nameof(TruckloadViewForTruckPage), typeof(TruckloadViewForTruckPage));

//PREVIEW 		Routing.RegisterRoute(nameof(UnloadFormPage), typeof(UnloadFormPage));


//PREVIEW 		Routing.RegisterRoute(nameof(SelectFieldPage), typeof(SelectFieldPage));
//PREVIEW 		Routing.RegisterRoute(nameof(ClientFormPage), typeof(ClientFormPage));
//PREVIEW 		Routing.RegisterRoute(nameof(CropFormPage), typeof(CropFormPage));

//PREVIEW 		Routing.RegisterRoute(nameof(SelectTruckPage), typeof(SelectTruckPage));
//PREVIEW 		Routing.RegisterRoute(nameof(FarmFormPage), typeof(FarmFormPage));
//PREVIEW 		Routing.RegisterRoute(nameof(FieldFormPage), typeof(FieldFormPage));
//PREVIEW 		Routing.RegisterRoute(nameof(TruckFormPage), typeof(TruckFormPage));

//PREVIEW 		Routing.RegisterRoute(nameof(SelectBinPage), typeof(SelectBinPage));
//PREVIEW 		Routing.RegisterRoute(nameof(BinFormPage), typeof(BinFormPage));
		Routing.RegisterRoute(nameof(WifiSetupPage), typeof(WifiSetupPage));
		Routing.RegisterRoute(nameof(ReprogrammingPage), typeof(ReprogrammingPage));
//PREVIEW 		Routing.RegisterRoute(nameof(BinTransfersPage), typeof(BinTransfersPage));
//PREVIEW 		Routing.RegisterRoute(nameof(BinTransfersFormPage), typeof(BinTransfersFormPage));
//PREVIEW 		Routing.RegisterRoute(nameof(BinTransferSummaryPage), typeof(BinTransferSummaryPage));
//PREVIEW 		Routing.RegisterRoute(nameof(SendDiagnosticsPage), typeof(SendDiagnosticsPage));
//PREVIEW 		Routing.RegisterRoute(nameof(ParameterReadingDiagnosticsPage), typeof(ParameterReadingDiagnosticsPage));

		// Each calibration page needs its own route so the calibration screen can push it by name.
		// A page added without a registration here cannot be reached through route navigation.
//PREVIEW 		Routing.RegisterRoute(nameof(WeightCalibrationPage), typeof(WeightCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(AngleSensorCalibrationPreviewPage), typeof(AngleSensorCalibrationPreviewPage));
//PREVIEW 		Routing.RegisterRoute(nameof(AngleSensorCalibrationSummaryPage), typeof(AngleSensorCalibrationSummaryPage));
//PREVIEW 		Routing.RegisterRoute(nameof(FoldSensorCalibrationPage), typeof(FoldSensorCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(PivotSensorCalibrationPage), typeof(PivotSensorCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(GateSensorCalibrationPage), typeof(GateSensorCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(SpoutZSensorCalibrationPage), typeof(SpoutZSensorCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(OutputsCalibrationPage), typeof(OutputsCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(LimitsCalibrationPage), typeof(LimitsCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(AutoControlsCalibrationPage), typeof(AutoControlsCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(SteerLockCalibrationPage), typeof(SteerLockCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(LoadCellCalibrationPage), typeof(LoadCellCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(WheelCalibrationPage), typeof(WheelCalibrationPage));
//PREVIEW 		Routing.RegisterRoute(nameof(PtoCalibrationPage), typeof(PtoCalibrationPage));

		Routing.RegisterRoute(nameof(CsvFileImportPage), typeof(CsvFileImportPage));
//PREVIEW 		Routing.RegisterRoute(nameof(RallaRiaImportPage), typeof(RallaRiaImportPage));


//PREVIEW 		Routing.RegisterRoute(nameof(ArchiveMenuPage), typeof(ArchiveMenuPage));
//PREVIEW 		Routing.RegisterRoute(nameof(WeightsArchivePage), typeof(WeightsArchivePage));
//PREVIEW 		Routing.RegisterRoute(nameof(WeightsArchiveFilterPage), typeof(WeightsArchiveFilterPage));

		Routing.RegisterRoute(nameof(SetLoggingPage), typeof(SetLoggingPage));
		Routing.RegisterRoute(nameof(RestoreControllerPage), typeof(RestoreControllerPage));

		Routing.RegisterRoute(nameof(RestoreParameterPage), typeof(RestoreParameterPage));

		Routing.RegisterRoute(nameof(CloudRegistrationPage), typeof(CloudRegistrationPage));
		Routing.RegisterRoute(nameof(AttributionsPage), typeof(AttributionsPage));
		// PendingOperationsPage is also a flyout item with the same route name in the XAML. This
		// registration lets it be pushed on top of another page by name rather than only selected
		// from the flyout.
//PREVIEW 		Routing.RegisterRoute(nameof(PendingOperationsPage), typeof(PendingOperationsPage));
		Routing.RegisterRoute(nameof(UpdateAndManualPage), typeof(UpdateAndManualPage));
		Routing.RegisterRoute(nameof(TermsAndConditionsPage), typeof(TermsAndConditionsPage));

//PREVIEW 		Routing.RegisterRoute(nameof(EditCompartmentPage), typeof(EditCompartmentPage));
		// CloudSyncPage, SelectOfflineCartPage and ControllerPage are also flyout contents, under
		// the routes "CloudSync", "SelectOfflineCart" and "Controller". These registrations add
		// separate route names under which the same pages can be pushed onto the navigation stack.
		Routing.RegisterRoute(nameof(CloudSyncPage), typeof(CloudSyncPage));
		Routing.RegisterRoute(nameof(SelectOfflineCartPage), typeof(SelectOfflineCartPage));

		Routing.RegisterRoute(nameof(ControllerPage), typeof(ControllerPage));
	}
}
