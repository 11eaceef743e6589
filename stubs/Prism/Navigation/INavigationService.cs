// Stand-in for Prism (Prism.Forms): the navigation service and the interfaces pages and view models implement. Only the members GradskoOko calls.
using System;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Acts relative to the page it belongs to (each navigated page gets its own); the
    /// application's acts on the page on top. A failure comes back as a result, never a throw.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>"A/B" pushes A then B; a leading "/" starts a new stack as the app's MainPage.</summary>
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }

    /// <summary>Called once on a newly created page, before OnNavigatedTo.</summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>Called when the page leaves the navigation stack for good.</summary>
    public interface IDestructible
    {
        void Destroy();
    }
}
