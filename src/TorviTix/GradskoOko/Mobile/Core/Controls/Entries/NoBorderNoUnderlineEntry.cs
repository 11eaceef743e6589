using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Controls.Entries
{
    /// <summary>
    /// An Entry whose platform renderer draws no border and no underline.
    /// </summary>
    public class NoBorderNoUnderlineEntry : Entry
    {
    }
}
