// Stand-in for Prism (Prism.Forms): ViewModelLocator.AutowireViewModel. Only the members GradskoOko calls.
using System;
using System.Collections.Generic;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Set true on a page: its BindingContext becomes, at once, its view model from the container
        /// (Views.XPage -> ViewModels.XPageViewModel in the page's assembly); no such type leaves the
        /// BindingContext alone. GradskoOko sets it only to true, once per page.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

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
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType == null)
            {
                return;
            }

            // A page's view model gets a navigation service of its own, acting from that page.
            var page = (Page)bindable;
            var overrides = new Dictionary<Type, object> { [typeof(INavigationService)] = new PageNavigationService(application, container, page) };
            page.BindingContext = container.Resolve(viewModelType, overrides);
            HookLifecycle(page);
        }

        /// <summary>Forwards the page's Appearing and Disappearing to IPageLifecycleAware.</summary>
        private static void HookLifecycle(Page page)
        {
            page.Appearing += (sender, e) => PageNavigationService.Invoke<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (sender, e) => PageNavigationService.Invoke<IPageLifecycleAware>(page, a => a.OnDisappearing());
        }
    }
}
