// Stand-in for Prism (Prism.Forms): ViewModelLocator.AutowireViewModel. Only the members GradskoOko calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Set true: the view's BindingContext becomes, at once, its view model from the container
        /// (the one registered with the page, else Views.XPage -> ViewModels.XPageViewModel in the
        /// page's assembly); no such type leaves the BindingContext alone.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        private static readonly ConditionalWeakTable<Page, object> _hookedPages = new ConditionalWeakTable<Page, object>();

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true || !(PrismApplicationBase.Current is PrismApplicationBase application))
            {
                return;
            }

            var container = application.PrismContainer;
            var viewType = bindable.GetType();
            var viewModelType = container.ViewModelType(viewType)
                ?? viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType == null)
            {
                return;
            }

            // A page's view model gets a navigation service of its own, acting from that page.
            var page = bindable as Page;
            var overrides = page == null
                ? null
                : new Dictionary<Type, object> { [typeof(INavigationService)] = new PageNavigationService(application, container, page) };
            bindable.BindingContext = container.Resolve(viewModelType, overrides);
            if (page != null)
            {
                HookLifecycle(page);
            }
        }

        /// <summary>Forwards the page's Appearing and Disappearing to IPageLifecycleAware.</summary>
        private static void HookLifecycle(Page page)
        {
            if (_hookedPages.TryGetValue(page, out _))
            {
                return;
            }

            _hookedPages.Add(page, null);
            page.Appearing += (sender, e) => PageNavigationService.Invoke<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (sender, e) => PageNavigationService.Invoke<IPageLifecycleAware>(page, a => a.OnDisappearing());
        }
    }
}
