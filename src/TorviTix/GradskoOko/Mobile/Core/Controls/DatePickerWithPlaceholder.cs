using System;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// A DatePicker whose Date may be null. PickerText is the date format; while no date is
    /// chosen the picker shows that text itself as its placeholder.
    /// </summary>
    public class DatePickerWithPlaceholder : DatePicker
    {
        /// <summary>
        /// Hides DatePicker.DateProperty; a date set here is passed on to the base Date, and a
        /// date picked in the base comes back here.
        /// </summary>
        public static new readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(DatePickerWithPlaceholder), null, BindingMode.TwoWay, propertyChanged: OnDateOrTextChanged);

        public static readonly BindableProperty PickerTextProperty =
            BindableProperty.Create(nameof(PickerText), typeof(string), typeof(DatePickerWithPlaceholder), string.Empty, propertyChanged: OnDateOrTextChanged);

        private static void OnDateOrTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DatePickerWithPlaceholder)bindable).Refresh();
        }

        public new DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public string PickerText
        {
            get => (string)GetValue(PickerTextProperty);
            set => SetValue(PickerTextProperty, value);
        }

        public DatePickerWithPlaceholder()
        {
            DateSelected += (sender, e) => Date = e.NewDate;
            Refresh();
        }

        private void Refresh()
        {
            var date = Date;
            if (date.HasValue)
            {
                base.Date = date.Value;
                Format = string.IsNullOrEmpty(PickerText) ? "d" : PickerText;
            }
            else
            {
                // Quoted, the format prints its own text.
                Format = string.IsNullOrEmpty(PickerText) ? " " : "'" + PickerText.Replace("'", string.Empty) + "'";
            }
        }
    }
}
