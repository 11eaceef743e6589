using TorviTix.GradskoOko.Mobile.Core.Interfaces;

namespace TorviTix.GradskoOko.Mobile.Droid.Services
{
    /// <summary>
    /// The system bars' heights in device-independent units, read from the platform's dimensions.
    /// </summary>
    public class DeviceSizesService : IDeviceSizesService
    {
        public float StatusBarHeight => ToDp("status_bar_height");

        public float ActionBarHeight => ToDp("action_bar_default_height");

        /// <summary>
        /// Android draws no content under a bottom inset.
        /// </summary>
        public float BottomSafeAreaSize => 0;

        private static float ToDp(string dimension)
        {
            var resources = Xamarin.Forms.Forms.Context.Resources;
            var id = resources.GetIdentifier(dimension, "dimen", "android");
            return id > 0 ? resources.GetDimensionPixelSize(id) / resources.DisplayMetrics.Density : 0;
        }
    }
}
