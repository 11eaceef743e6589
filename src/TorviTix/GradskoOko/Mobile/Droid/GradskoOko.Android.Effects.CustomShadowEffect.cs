using Android.Content;
using Android.Views;
using Android.Widget;
using TorviTix.GradskoOko.Mobile.Droid;
using static Android.Views.GestureDetector;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ResolutionGroupName("TorviTix.GradskoOko.Mobile.Droid")]
[assembly: Xamarin.Forms.ExportEffect(typeof(CustomShadowEffectDroid), "CustomShadowEffect")]
namespace TorviTix.GradskoOko.Mobile.Droid
{
    /// <summary>
    /// Exported as "CustomShadowEffect" in resolution group "TorviTix.GradskoOko.Mobile.Droid";
    /// shared code must use that combined name to resolve it.
    /// </summary>
    public class CustomShadowEffectDroid : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        /// <summary>
        /// Body is empty, so attaching leaves the native view unchanged.
        /// </summary>
        protected override void OnAttached()
        {

        }

        protected override void OnDetached()
        {

        }
    }
}
