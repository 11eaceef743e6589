using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// The images tab of a subject: a wrapping grid of ImageSources. A tap runs the binding
    /// context's OpenImageCommand with the tapped ImageSource.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectImagesView : ContentView
    {
        public static readonly BindableProperty ImagesProperty =
            BindableProperty.Create(nameof(Images), typeof(IEnumerable), typeof(SubjectImagesView));

        public IEnumerable Images
        {
            get => (IEnumerable)GetValue(ImagesProperty);
            set => SetValue(ImagesProperty, value);
        }

        public SubjectImagesView()
        {
            InitializeComponent();
        }
    }
}
