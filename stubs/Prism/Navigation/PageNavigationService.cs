// Stand-in for Prism (Prism.Forms): the page navigation service behind INavigationService. Only what GradskoOko calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation relative to one page (null: the page on top of the application). One parameters
    /// object goes to the page left (OnNavigatedFrom), then to each page reached (Initialize when
    /// new, then OnNavigatedTo); pages that leave the stack get Destroy.
    /// </summary>
    internal sealed class PageNavigationService : INavigationService
    {
        private readonly Application _application;
        private readonly PrismContainer _container;
        private readonly Page _page;

        public PageNavigationService(Application application, PrismContainer container, Page page)
        {
            _application = application;
            _container = container;
            _page = page;
        }

        private IReadOnlyList<Page> ModalStack => _application.MainPage?.Navigation.ModalStack ?? new List<Page>();

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return NavigateAsync(name, parameters, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            return Run(() => Navigate(name, parameters ?? new NavigationParameters(), useModalNavigation, animated));
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            return Run(() => GoBack(parameters ?? new NavigationParameters()));
        }

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            return Run(() => GoBackToRoot(parameters ?? new NavigationParameters()));
        }

        /// <summary>Calls the action on the page's view model (no GradskoOko page implements these interfaces itself).</summary>
        internal static void Invoke<T>(Page page, Action<T> action) where T : class
        {
            // Only the view model is called here. Prism calls the page as well when the page
            // itself implements the interface.
            if (page.BindingContext is T viewModel)
            {
                action(viewModel);
            }
        }

        private static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        private async Task Navigate(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var absolute = name.StartsWith("/") || _application.MainPage == null;
            // The name is only split on '/', and each segment goes whole to PageType. Prism also
            // parses a query string such as "A?id=1" into navigation parameters, which this stub
            // does not.
            var types = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(_container.PageType).ToList();
            if (types.Count == 0)
            {
                throw new ArgumentException("No page named.", nameof(name));
            }

            var left = Current();
            var oldPages = absolute ? ModalStack.Reverse().Append(_application.MainPage).Where(p => p != null).ToList() : null;
            SetMode(parameters, NavigationMode.New);
            // Neither this method nor GoBack first asks the page being left whether it may go.
            // Prism checks IConfirmNavigation and IConfirmNavigationAsync there, and stops the
            // navigation when the answer is no.
            if (left != null)
            {
                Invoke<INavigatedAware>(left, a => a.OnNavigatedFrom(parameters));
            }

            var created = new List<Page>();
            var rootPending = absolute;
            var target = absolute ? null : NavigationPageOf(left);
            var modal = useModalNavigation == true;
            foreach (var type in types)
            {
                var page = (Page)_container.Resolve(type);
                if (ViewModelLocator.GetAutowireViewModel(page) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(page, true);
                }

                created.Add(page);
                Invoke<IInitialize>(page, a => a.Initialize(parameters));

                if (rootPending && created.Count == 1)
                {
                    target = page as NavigationPage;
                    continue;
                }

                if (target != null && !modal && !(page is NavigationPage))
                {
                    await target.PushAsync(page, animated);
                }
                else
                {
                    if (rootPending)
                    {
                        await SetRoot(created[0]);
                        rootPending = false;
                    }

                    await _application.MainPage.Navigation.PushModalAsync(page, animated);
                    target = page as NavigationPage;
                }

                modal = false;
            }

            if (rootPending)
            {
                await SetRoot(created[0]);
            }

            foreach (var page in created)
            {
                Invoke<INavigatedAware>(page, a => a.OnNavigatedTo(parameters));
            }

            oldPages?.ForEach(Destroy);
        }

        private async Task GoBack(INavigationParameters parameters)
        {
            SetMode(parameters, NavigationMode.Back);
            var left = Current() ?? throw new InvalidOperationException("There is no page to go back from.");
            var navigationPage = NavigationPageOf(left);
            Page removed;
            Page reached;
            if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                left = navigationPage.CurrentPage;
                Invoke<INavigatedAware>(left, a => a.OnNavigatedFrom(parameters));
                removed = await navigationPage.PopAsync();
                reached = navigationPage.CurrentPage;
            }
            else if (ModalStack.Contains(RootOf(left)))
            {
                Invoke<INavigatedAware>(left, a => a.OnNavigatedFrom(parameters));
                removed = await _application.MainPage.Navigation.PopModalAsync();
                reached = Visible();
            }
            else
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }

            Invoke<INavigatedAware>(reached, a => a.OnNavigatedTo(parameters));
            Destroy(removed);
        }

        private async Task GoBackToRoot(INavigationParameters parameters)
        {
            SetMode(parameters, NavigationMode.Back);
            var navigationPage = NavigationPageOf(Current())
                ?? throw new InvalidOperationException("The page is not inside a NavigationPage.");
            var removed = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
            if (removed.Count == 0)
            {
                return;
            }

            Invoke<INavigatedAware>(removed[0], a => a.OnNavigatedFrom(parameters));
            await navigationPage.PopToRootAsync();
            Invoke<INavigatedAware>(navigationPage.CurrentPage, a => a.OnNavigatedTo(parameters));
            removed.ForEach(Destroy);
        }

        /// <summary>Closes the old modals and makes the page the application's MainPage.</summary>
        private async Task SetRoot(Page root)
        {
            while (ModalStack.Count > 0)
            {
                await _application.MainPage.Navigation.PopModalAsync(false);
            }

            _application.MainPage = root;
        }

        private static void SetMode(INavigationParameters parameters, NavigationMode mode)
        {
            if (parameters is NavigationParameters navigationParameters)
            {
                navigationParameters.Mode = mode;
            }
        }

        /// <summary>The page this service acts from: its own page, or the one on top of the application.</summary>
        private Page Current()
        {
            return _page == null ? Visible() : Leaf(_page);
        }

        private Page Visible()
        {
            return Leaf(ModalStack.LastOrDefault() ?? _application.MainPage);
        }

        private static Page Leaf(Page page)
        {
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page = navigationPage.CurrentPage;
            }

            return page;
        }

        private static Page RootOf(Page page)
        {
            while (page.Parent is Page parent)
            {
                page = parent;
            }

            return page;
        }

        private static NavigationPage NavigationPageOf(Page page)
        {
            return page?.Parent as NavigationPage ?? page as NavigationPage;
        }

        private static void Destroy(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Navigation.NavigationStack.Reverse().ToList().ForEach(Destroy);
            }

            Invoke<IDestructible>(page, a => a.Destroy());
        }
    }
}
