/*
 * Android launcher activity that hosts the MAUI app, locked to landscape under the splash theme,
 * handling the listed configuration changes itself rather than being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Velmezo.SD7.App.Maui;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density,ScreenOrientation = ScreenOrientation.Landscape, Label = "Super 7 App")]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        // Only the base start-up runs here; no extra per-activity setup is added.
        base.OnCreate(savedInstanceState);
    }
}
