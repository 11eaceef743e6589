/*
 * Base Xamarin.Forms page that fills three regions defined in its XAML: a status bar view, an
 * action bar view and a grid of body views. The two bar properties are bindable, and their change
 * callbacks copy each new view into its container. A hardware back press is handed to the binding
 * context when it implements IClosablePage.
 */
using System;
using System.Collections.Generic;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            // Builds the XAML tree, which creates the StatusBarViewContainer,
            // ActionBarViewContainer and BaseContentGrid that the members below write to.
            InitializeComponent();
        }

        public static readonly BindableProperty StatusBarViewProperty = BindableProperty.Create(
                                                                                                propertyName: nameof(StatusBar),
                                                                                                returnType: typeof(View),
                                                                                                declaringType: typeof(BaseContentPage),
                                                                                                defaultValue: default(View),
                                                                                                propertyChanged: StatusBarViewChanging);

        private static void StatusBarViewChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value is ignored, so clearing the property leaves the previous view on
            // screen.
            if (bindable is BaseContentPage page && newValue != null)
            {
                if (newValue is View view)
                    page.StatusBarViewContainer.Content = view;
            }
        }

        public View StatusBar
        {
            get => (View)GetValue(StatusBarViewProperty);
            set => SetValue(StatusBarViewProperty, value);
        }


        public static readonly BindableProperty ActionBarViewProperty = BindableProperty.Create(
                                                                                                propertyName: nameof(ActionBar),
                                                                                                returnType: typeof(View),
                                                                                                declaringType: typeof(BaseContentPage),
                                                                                                defaultValue: default(View),
                                                                                                propertyChanged: ActionBarViewChanging);

        private static void ActionBarViewChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // Null is ignored here too, so the old action bar stays in place.
            if (bindable is BaseContentPage page && newValue != null)
            {
                if (newValue is View view)
                    page.ActionBarViewContainer.Content = view;
            }
        }

        public View ActionBar
        {
            get => (View)GetValue(ActionBarViewProperty);
            set => SetValue(ActionBarViewProperty, value);
        }

        /// <summary>
        /// Returns the grid's own children collection, so views added to it go straight into the
        /// page body.
        /// </summary>
        public IList<View> BaseContent => BaseContentGrid.Children;

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Close is queued on the main thread without being awaited, so this method returns
                // before closing finishes, and the catch only sees errors raised while queuing.
                // Every path returns true, which stops the default back navigation and leaves it
                // to the view model.
                if (BindingContext is IClosablePage vm)
                    Device.BeginInvokeOnMainThread(async () => await vm.Close());
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return true;
            }
            return true;
        }
    }
}
