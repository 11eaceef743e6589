using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FilterPage : BaseScrollableContentPage
	{
		public FilterPage ()
		{
			InitializeComponent ();
		}

		private void InitializeComponent ()
		{
			var clearButton = new Button ();
			clearButton.SetBinding (Button.CommandProperty, nameof (FilterPageViewModel.ClearCommand));
			clearButton.SetBinding (Button.TextProperty, "Strings[clear_all]");

			var closeButton = new ImageButton
			{
				Source = "close.png",
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			closeButton.SetBinding (ImageButton.CommandProperty, nameof (FilterPageViewModel.CloseCommand));

			var header = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { clearButton, closeButton }
			};

			var startDatePicker = new DatePicker ();
			// TwoWay writes the picked date back to FilterForm, so FilterCommand reads the user's
			// choice from the form, not from the picker.
			startDatePicker.SetBinding (DatePicker.DateProperty, "FilterForm.StartDate", BindingMode.TwoWay);
			startDatePicker.SetBinding (DatePicker.FormatProperty, "Strings[date_format]");

			var endDatePicker = new DatePicker ();
			endDatePicker.SetBinding (DatePicker.DateProperty, "FilterForm.EndDate", BindingMode.TwoWay);
			endDatePicker.SetBinding (DatePicker.FormatProperty, "Strings[date_format]");

			var groupPicker = new Picker ();
			groupPicker.SetBinding (Picker.ItemsSourceProperty, nameof (FilterPageViewModel.Groups), BindingMode.TwoWay);
			// A selection shows only if FilterForm.Group is an item of Groups; any other value
			// leaves the picker empty.
			groupPicker.SetBinding (Picker.SelectedItemProperty, "FilterForm.Group", BindingMode.TwoWay);

			var classificationPicker = new Picker ();
			classificationPicker.SetBinding (Picker.ItemsSourceProperty, nameof (FilterPageViewModel.Classifications), BindingMode.TwoWay);
			classificationPicker.SetBinding (Picker.SelectedItemProperty, "FilterForm.Classification", BindingMode.TwoWay);

			var statusPicker = new Picker ();
			statusPicker.SetBinding (Picker.ItemsSourceProperty, nameof (FilterPageViewModel.Statuses), BindingMode.TwoWay);
			statusPicker.SetBinding (Picker.SelectedItemProperty, "FilterForm.Status", BindingMode.TwoWay);

			var resolvedSwitch = new Switch ();
			resolvedSwitch.SetBinding (Switch.IsToggledProperty, "FilterForm.Resolved", BindingMode.TwoWay);

			var resolvedRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { CreateLabel ("show_closed_reports"), resolvedSwitch }
			};

			var filterButton = new Button ();
			filterButton.SetBinding (Button.CommandProperty, nameof (FilterPageViewModel.FilterCommand));
			filterButton.SetBinding (Button.TextProperty, "Strings[filtriraj]");

			var loadingView = new StackLayout
			{
				Children =
				{
					new ActivityIndicator { IsRunning = true },
					CreateLabel ("loading")
				}
			};
			// The spinner always runs, so this binding alone decides whether the loading row
			// shows: only while IsBusy is true.
			loadingView.SetBinding (VisualElement.IsVisibleProperty, nameof (FilterPageViewModel.IsBusy), BindingMode.TwoWay);

			// Child order is the on-screen order, so each label sits directly above its control.
			Content = new StackLayout
			{
				Padding = 16,
				Children =
				{
					header,
					CreateLabel ("beginning"),
					startDatePicker,
					CreateLabel ("end"),
					endDatePicker,
					CreateLabel ("grupa"),
					groupPicker,
					CreateLabel ("klasifikacija"),
					classificationPicker,
					CreateLabel ("status"),
					statusPicker,
					resolvedRow,
					filterButton,
					loadingView
				}
			};
		}

		/// <summary>
		/// The key goes straight into the indexer path, so it must not contain ']' or the binding
		/// path no longer parses.
		/// </summary>
		private static Label CreateLabel (string key)
		{
			var label = new Label ();
			label.SetBinding (Label.TextProperty, "Strings[" + key + "]");
			return label;
		}
	}
}
