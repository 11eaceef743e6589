using Xamarin.Forms.Maps;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// The report map; a plain Map that a platform renderer may draw in its own way.
    /// </summary>
    public class CustomMap : Map
    {
    }
}
