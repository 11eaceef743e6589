/*
 * Builds the page's send button and upload overlay, leaving all their state to data bindings that
 * resolve only if the binding context exposes the named ReportDetailsPageViewModel members and a
 * Strings indexer.
 */
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class ReportDetailsPage : BaseContentPage
    {
        private Button CreateSendReportButton()
        {
            var button = new Button();
            // Binding Command also lets the button's enabled state follow the command's
            // CanExecute.
            button.SetBinding(Button.CommandProperty, nameof(ReportDetailsPageViewModel.SendReportCommand));
            // An indexer path: the text is the "next" entry of Strings.
            button.SetBinding(Button.TextProperty, "Strings[next]");
            return button;
        }

        private View CreateUploadOverlay()
        {
            var uploadingLabel = new Label();
            uploadingLabel.SetBinding(Label.TextProperty, "Strings[uploading]");

            var uploadProgressBar = new ProgressBar();
            // ProgressBar expects UploadProgress from 0 to 1.
            uploadProgressBar.SetBinding(ProgressBar.ProgressProperty, nameof(ReportDetailsPageViewModel.UploadProgress));

            var overlay = new StackLayout
            {
                Children = { uploadingLabel, uploadProgressBar }
            };
            // The overlay shows only while IsUploading is true.
            overlay.SetBinding(VisualElement.IsVisibleProperty, nameof(ReportDetailsPageViewModel.IsUploading));
            return overlay;
        }
    }
}
