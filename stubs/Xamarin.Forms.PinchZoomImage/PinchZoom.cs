// Stand-in for Xamarin.Forms.PinchZoomImage: PinchZoom shows its Content; zooming by pinch is the phone's.
namespace Xamarin.Forms.PinchZoomImage
{
    public class PinchZoom : ContentView
    {
    }
}
