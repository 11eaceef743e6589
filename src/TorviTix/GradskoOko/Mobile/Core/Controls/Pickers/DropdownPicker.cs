using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Controls.Pickers
{
    /// <summary>
    /// A Picker drawn as a dropdown; Image names the arrow image (e.g. "triangle") the platform
    /// renderer shows at its end.
    /// </summary>
    public class DropdownPicker : Picker
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(DropdownPicker), string.Empty);

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
