/*
 * Defines a Grid subclass that adds no children, properties or behavior of its own.
 */
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    public class KeyboardView : Grid
    {
        /// <summary>
        /// The empty body leaves all setup to the base Grid constructor.
        /// </summary>
        public KeyboardView()
        {

        }
    }
}
