/*
 * Home page that stops the back button from leaving the app right away, asks for confirmation in a
 * localized yes/no alert, and closes the app only on yes.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Prism.Ioc;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the awaited alert is queued on the main
            // thread.
            Device.BeginInvokeOnMainThread(async () => {
                if (await DisplayAlert("", Strings.StringDictionary["jeste_li_sigurni_da_zelite_izici_iz_aplikacije"],
                                       Strings.StringDictionary["yes"], Strings.StringDictionary["no"]))
                {
                    Prism.PrismApplicationBase.Current.Container.Resolve<IApplicationService>()?.Close();
                }
            });
            // Returning true marks the press as handled, so nothing navigates before the user
            // answers.
            return true;
        }
    }
}
