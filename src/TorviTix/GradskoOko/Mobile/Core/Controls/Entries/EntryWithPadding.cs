/*
 * Adds two bindable properties to Entry. Padding only stores a value for the renderer to read. The
 * return key type is copied into the inherited ReturnType each time it changes.
 */
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Controls.Entries
{
    /// <summary>
    /// An Entry with inner Padding (applied by the platform renderer) and a return key type.
    /// </summary>
    public class EntryWithPadding : Entry
    {
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(EntryWithPadding), default(Thickness));

        /// <summary>
        /// Mirrored into Entry.ReturnType.
        /// </summary>
        public static readonly BindableProperty EntryReturnTypeProperty =
            BindableProperty.Create(nameof(EntryReturnType), typeof(ReturnType), typeof(EntryWithPadding), ReturnType.Default, propertyChanged: EntryReturnTypePropertyChanged);

        /// <summary>
        /// Runs only when the value changes, so the default ReturnType.Default is never copied.
        /// Setting ReturnType directly afterwards is not reflected back into EntryReturnType.
        /// </summary>
        private static void EntryReturnTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Entry)bindable).ReturnType = (ReturnType)newValue;
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public ReturnType EntryReturnType
        {
            get => (ReturnType)GetValue(EntryReturnTypeProperty);
            set => SetValue(EntryReturnTypeProperty, value);
        }
    }
}
