// Stand-in for Xamarin.Forms' Android platform (FormsAppCompatActivity, PlatformEffect): what the
// platform does for pages without drawing them: the app's start, page lifecycle, alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.View, global::Android.Views.View>
    {
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private static readonly object _alertSubscriber = new object();
        private static Page[] _shown = Array.Empty<Page>();

        /// <summary>
        /// Raised on the main loop with the new top page whenever the page on top changes.
        /// </summary>
        public static event Action<Page> PageChanged;

        /// <summary>
        /// Answers an alert (true: accept); called off the main loop. The default answers Cancel.
        /// </summary>
        public static Func<AlertArguments, bool> AlertHandler { get; set; } = args => false;

        /// <summary>
        /// The modal page on top, else the current page of the navigation page, else MainPage.
        /// </summary>
        public static Page TopPage => ShownChain().LastOrDefault();

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            MainLoop.AfterEach -= TrackPages;
            MainLoop.AfterEach += TrackPages;
            application.SendStart();
            TrackPages();
        }

        internal static void SubscribeAlerts()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(_alertSubscriber, Page.AlertSignalName, (page, args) => Task.Run(() =>
            {
                var accepted = false;
                try
                {
                    accepted = AlertHandler(args);
                }
                finally
                {
                    args.SetResult(accepted);
                }
            }));
        }

        /// The pages on screen, outermost first: the modal on top (or MainPage) and the current
        /// pages of the containers inside it.
        private static List<Page> ShownChain()
        {
            var chain = new List<Page>();
            var app = Application.Current;
            var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                chain.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        /// Plays the platform's part when the pages on screen change: the pages that left get
        /// Disappearing (innermost first), the pages that came get Appearing (outermost first).
        private static void TrackPages()
        {
            var chain = ShownChain();
            if (chain.SequenceEqual(_shown))
            {
                return;
            }
            var old = _shown;
            _shown = chain.ToArray();
            foreach (var page in old.Reverse().Where(p => !chain.Contains(p)))
            {
                ((IPageController)page).SendDisappearing();
            }
            foreach (var page in chain)
            {
                page.IsPlatformEnabled = true;
                if (!old.Contains(page))
                {
                    ((IPageController)page).SendAppearing();
                }
            }
            PageChanged?.Invoke(chain.LastOrDefault());
        }
    }
}
