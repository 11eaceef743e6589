using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// The comments tab of a subject: the comments, newest kept in view, and a box to send one.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectChatView : ContentView
    {
        public SubjectChatView()
        {
            InitializeComponent();
        }
    }
}
