/*
 * Overlay view whose message and progress are bindable properties set by the page; its code only
 * loads the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// A dimmed overlay with a message and a progress bar; Progress is a fraction from 0 to 1.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressBarDialog : ContentView
    {
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(nameof(Message), typeof(string), typeof(ProgressBarDialog), string.Empty);

        /// <summary>
        /// Starts at 0. Values are stored as given, with no clamping, so callers must scale their
        /// progress into 0 to 1 themselves; for example, 30 of 120 bytes sent is 0.25.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBarDialog), 0d);

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public ProgressBarDialog()
        {
            InitializeComponent();
        }
    }
}
