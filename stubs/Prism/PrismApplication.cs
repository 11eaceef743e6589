// Stand-in for Prism (Prism.Forms): the Prism application and the platform initializer. Only the members GradskoOko calls.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>The platform head's registrations, made before the app's own.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        /// <summary>
        /// Builds the container, registers Prism's services (navigation, event aggregator), then
        /// the platform's and the app's types, then calls OnInitialized.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            PrismContainer = new PrismContainer();
            NavigationService = new PageNavigationService(this, PrismContainer, null);
            PrismContainer.RegisterInstance(NavigationService);
            PrismContainer.RegisterSingleton<IEventAggregator, EventAggregator>();
            initializer?.RegisterTypes(PrismContainer);
            RegisterTypes(PrismContainer);
            OnInitialized();
        }

        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container => PrismContainer;

        /// <summary>Acts on the page on top of the application.</summary>
        protected INavigationService NavigationService { get; }

        internal PrismContainer PrismContainer { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }

    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
            : base(initializer)
        {
        }
    }
}
