/*
 * Android side of the app service: Close finishes the activity held in Forms.Context, and the
 * location prompt opens the system's location settings screen.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;

namespace TorviTix.GradskoOko.Mobile.Droid.Services
{
    public class ApplicationService : IApplicationService
    {
        public void Close()
        {
            ((Activity)Xamarin.Forms.Forms.Context).Finish();
        }

        public void ShowLocationSettingsPrompt()
        {
            Xamarin.Forms.Forms.Context.StartActivity(new Intent(Settings.ActionLocationSourceSettings));
        }
    }
}
