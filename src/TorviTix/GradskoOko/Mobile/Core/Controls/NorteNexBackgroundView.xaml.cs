/*
 * Defines a reusable Xamarin.Forms background view driven by bindable properties: a version
 * string, eye and background visibility flags, a silhouette flag and a background color. Changing
 * the silhouette flag recomputes BgColor from application resources. The constructor loads the
 * XAML, then switches the eye and silhouette on.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NorteNexBackgroundView : ContentView
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way by default, so values set on the view flow
        /// back to the binding source.
        /// </summary>
        public static readonly BindableProperty VersionProperty =
            BindableProperty.Create(nameof(Version), typeof(string), typeof(NorteNexBackgroundView), String.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty IsEyeVisibleProperty =
            BindableProperty.Create(nameof(IsEyeVisible), typeof(bool), typeof(NorteNexBackgroundView));

        //backgroundColor
        public static readonly BindableProperty IsSiluetVisibleProperty =
            BindableProperty.Create(nameof(IsSiluetVisible), typeof(bool), typeof(NorteNexBackgroundView), propertyChanged: IsSiluetVisiblePropertyChanged);

        public static readonly BindableProperty IsBackgroundViewVisibleProperty =
            BindableProperty.Create(nameof(IsBackgroundViewVisible), typeof(bool), typeof(NorteNexBackgroundView));

        public static readonly BindableProperty BgColorProperty =
            BindableProperty.Create(nameof(BgColor), typeof(Color), typeof(NorteNexBackgroundView));

        /// <summary>
        /// A true value picks the "BackgroundColor" resource and false picks "Accent". Both keys
        /// must exist in the application resources as Color values, or the lookup or cast throws.
        /// </summary>
        private static void IsSiluetVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            bindable.SetValue(BgColorProperty, (bool)newValue ? (Color)Application.Current.Resources["BackgroundColor"] : (Color)Application.Current.Resources["Accent"]);
        }

        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }

        public bool IsEyeVisible
        {
            get => (bool)GetValue(IsEyeVisibleProperty);
            set => SetValue(IsEyeVisibleProperty, value);
        }

        public bool IsSiluetVisible
        {
            get => (bool)GetValue(IsSiluetVisibleProperty);
            set => SetValue(IsSiluetVisibleProperty, value);
        }

        public bool IsBackgroundViewVisible
        {
            get => (bool)GetValue(IsBackgroundViewVisibleProperty);
            set => SetValue(IsBackgroundViewVisibleProperty, value);
        }

        public Color BgColor
        {
            get => (Color)GetValue(BgColorProperty);
            set => SetValue(BgColorProperty, value);
        }

        public NorteNexBackgroundView()
        {
            InitializeComponent();

            IsEyeVisible = true;
            // The default is false, so setting true here runs the change callback, which applies
            // the BackgroundColor resource.
            IsSiluetVisible = true;

            // Later changes to IsSiluetVisible overwrite this value through the callback.
            BgColor = (Color)Xamarin.Forms.Application.Current.Resources["BackgroundColor"];
        }
    }
}
