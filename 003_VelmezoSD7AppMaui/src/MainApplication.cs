/*
 * Android application entry point that hands building the app to MauiProgram.CreateMauiApp, where
 * services and pages are registered.
 */
using Android.App;
using Android.Runtime;

namespace Velmezo.SD7.App.Maui;

[Application]
public class MainApplication : MauiApplication
{
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
