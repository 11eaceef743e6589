/*
 * Code-behind for a base page whose status bar and action bar are bindable views placed into
 * container views, while BaseContent exposes a grid's children for derived pages to fill. Each bar
 * property's change callback copies a non-null View into its container's Content. The hardware
 * back button is always reported as handled, and when the binding context is closable, closing is
 * left to that context on the main thread.
 */
using System;
using System.Collections.Generic;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseScrollableContentPage
    {
        public static readonly BindableProperty StatusBarViewProperty = BindableProperty.Create(
            "StatusBar",
            typeof(View),
            typeof(BaseScrollableContentPage),
            null,
            BindingMode.OneWay,
            propertyChanged: StatusBarViewChanging);

        public static readonly BindableProperty ActionBarViewProperty = BindableProperty.Create(
            "ActionBar",
            typeof(View),
            typeof(BaseScrollableContentPage),
            null,
            BindingMode.OneWay,
            propertyChanged: ActionBarViewChanging);

        public BaseScrollableContentPage()
        {
            InitializeComponent();
        }

        static void StatusBarViewChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value is ignored, so clearing the property leaves the previous view in
            // its container.
            if (bindable is BaseScrollableContentPage page && newValue != null)
            {
                if (newValue is View view)
                {
                    page.StatusBarViewContainer.Content = view;
                }
            }
        }

        public View StatusBar
        {
            get => (View)GetValue(StatusBarViewProperty);
            set => SetValue(StatusBarViewProperty, value);
        }

        private static void ActionBarViewChanging(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseScrollableContentPage page && newValue != null)
            {
                if (newValue is View view)
                {
                    page.ActionBarViewContainer.Content = view;
                }
            }
        }

        public View ActionBar
        {
            get => (View)GetValue(ActionBarViewProperty);
            set => SetValue(ActionBarViewProperty, value);
        }

        /// <summary>
        /// Returns the grid's own children collection, so adding to it adds views to the grid
        /// directly.
        /// </summary>
        public IList<View> BaseContent => BaseContentGrid.Children;

        protected override bool OnBackButtonPressed()
        {
            try
            {
                if (BindingContext is IClosablePage closablePage)
                {
                    // Close is awaited on the main thread after this method returns, so the try
                    // block covers only the scheduling.
                    Device.BeginInvokeOnMainThread(async () =>
                        {
                            await closablePage.Close();
                        }
                    );
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return true;
            }

            // Returning true marks the back press as handled, so the page is not popped by
            // default; any closing comes from Close.
            return true;
        }
    }
}
