/*
 * Android's launcher activity: it starts Xamarin.Forms and loads the shared App with the Android
 * initializer, and it handles rotation and screen-size changes itself instead of being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using TorviTix.GradskoOko.Mobile.Core;
using Xamarin.CommunityToolkit.Initializer;

namespace TorviTix.GradskoOko.Mobile.Droid
{
    [Activity(Label = "GradskoOko", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            new XCTInitCaller().CallInit();
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Forms.Init has to run before this call, because it sets up the platform that the App
            // runs on.
            LoadApplication(new App(new AndroidInitializer()));
        }
    }
}
