// Stand-in for Prism (Prism.Forms): the XAML namespace http://prismlibrary.com. Only the members GradskoOko calls.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
