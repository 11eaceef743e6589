using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Effects
{
    /// <summary>
    /// Tints an image with the attached TintColor. The platform effect is resolved by name; where
    /// none is exported the image is shown untinted.
    /// </summary>
    public class TintImageEffect : RoutingEffect
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(TintImageEffect), Color.Default);

        public TintImageEffect() : base("TorviTix.GradskoOko.Mobile.Droid.TintImageEffect")
        {
        }

        public static Color GetTintColor(BindableObject view)
        {
            return (Color)view.GetValue(TintColorProperty);
        }

        public static void SetTintColor(BindableObject view, Color value)
        {
            view.SetValue(TintColorProperty, value);
        }
    }
}
