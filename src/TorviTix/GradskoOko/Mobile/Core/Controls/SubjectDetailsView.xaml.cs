/*
 * Gives the details tab six string bindable properties: a text and a heading for each of
 * description, location and reporter. The page sets or binds them. The class adds no logic beyond
 * loading the XAML, so any formatting or fallback text must be applied before values reach these
 * properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// The details tab of a subject: description, location and reporter, each under its title.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectDetailsView : ContentView
    {
        /// <summary>
        /// None of the six properties declares a default value, so each one reads as null until it
        /// is set or bound.
        /// </summary>
        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(SubjectDetailsView));

        public static readonly BindableProperty DescriptionTitleProperty =
            BindableProperty.Create(nameof(DescriptionTitle), typeof(string), typeof(SubjectDetailsView));

        public static readonly BindableProperty LocationProperty =
            BindableProperty.Create(nameof(Location), typeof(string), typeof(SubjectDetailsView));

        public static readonly BindableProperty LocationTitleProperty =
            BindableProperty.Create(nameof(LocationTitle), typeof(string), typeof(SubjectDetailsView));

        public static readonly BindableProperty ReporterProperty =
            BindableProperty.Create(nameof(Reporter), typeof(string), typeof(SubjectDetailsView));

        public static readonly BindableProperty ReporterTitleProperty =
            BindableProperty.Create(nameof(ReporterTitle), typeof(string), typeof(SubjectDetailsView));

        /// <summary>
        /// Each wrapper only reads and writes its BindableProperty, so setting the property in code
        /// and binding it in XAML change the same stored value.
        /// </summary>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string DescriptionTitle
        {
            get => (string)GetValue(DescriptionTitleProperty);
            set => SetValue(DescriptionTitleProperty, value);
        }

        public string Location
        {
            get => (string)GetValue(LocationProperty);
            set => SetValue(LocationProperty, value);
        }

        /// <summary>
        /// Heading and value are separate properties, so a heading can be changed without touching
        /// the text under it.
        /// </summary>
        public string LocationTitle
        {
            get => (string)GetValue(LocationTitleProperty);
            set => SetValue(LocationTitleProperty, value);
        }

        public string Reporter
        {
            get => (string)GetValue(ReporterProperty);
            set => SetValue(ReporterProperty, value);
        }

        public string ReporterTitle
        {
            get => (string)GetValue(ReporterTitleProperty);
            set => SetValue(ReporterTitleProperty, value);
        }

        public SubjectDetailsView()
        {
            InitializeComponent();
        }
    }
}
