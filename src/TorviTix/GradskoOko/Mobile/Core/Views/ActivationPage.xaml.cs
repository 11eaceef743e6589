/*
 * Shows the activation screen and, when the back button is pressed, asks the resolved application
 * service to close the app instead of navigating back.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Prism.Ioc;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class ActivationPage : BaseContentPage
    {
        public ActivationPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() => { Prism.PrismApplicationBase.Current.Container.Resolve<IApplicationService>()?.Close(); });
            // Returning true marks the back press as handled, so default back navigation never
            // runs, even if no service resolves.
            return true;
        }
    }
}
