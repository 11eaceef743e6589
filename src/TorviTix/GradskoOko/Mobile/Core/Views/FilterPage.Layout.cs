/*
 * Builds the filter page's view tree in code: a navbar, start and end date pickers, group,
 * classification and status dropdowns, a switch for closed reports and a filter button, stacked
 * vertically over a progress overlay. Controls get their values, texts and commands through
 * bindings to the view model that Prism auto-wires.
 */
using TorviTix.GradskoOko.Mobile.Core.Controls;
using TorviTix.GradskoOko.Mobile.Core.Controls.Navbars;
using TorviTix.GradskoOko.Mobile.Core.Controls.Pickers;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FilterPage : BaseScrollableContentPage
{
    /// <summary>
    /// The direct cast means a missing key or a resource of another type throws instead of yielding
    /// a default.
    /// </summary>
    private static T GetResource<T>(string key)
    {
        return (T)Application.Current.Resources[key];
    }

    private static Label CreateLabel(string textPath)
    {
        var label = new Label
        {
            FontAttributes = FontAttributes.None,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Style = GetResource<Style>("RegularLabelStyle")
        };
        label.SetBinding(Label.TextProperty, textPath);
        return label;
    }

    private static DropdownPicker CreateDropdown(string itemsPath, string selectedPath)
    {
        var picker = new DropdownPicker
        {
            BackgroundColor = GetResource<Color>("White"),
            HeightRequest = 50d
        };
        picker.SetValue(DropdownPicker.ImageProperty, "triangle");
        // Items bound at itemsPath must expose a Name property, since each entry is shown by it.
        picker.ItemDisplayBinding = new Binding("Name");
        picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
        picker.SetBinding(Picker.SelectedItemProperty, selectedPath);
        picker.TextColor = GetResource<Color>("DarkGray");
        picker.TitleColor = GetResource<Color>("DarkGray");
        return picker;
    }

    private static Line CreateSeparator()
    {
        return new Line
        {
            BackgroundColor = GetResource<Color>("White"),
            HeightRequest = 1d,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
    }

    /// <summary>
    /// The progress dialog goes into the same grid cell after the content, so it draws over the
    /// form while IsBusy is true.
    /// </summary>
    private void InitializeComponent()
    {
        SetValue(ViewModelLocator.AutowireViewModelProperty, true);

        var grid = new Grid
        {
            BackgroundColor = GetResource<Color>("Accent"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        var content = new StackLayout { Orientation = StackOrientation.Vertical };

        var navbar = new FilterNavbar { Margin = new Thickness(0d, 0d, 0d, 10d) };
        navbar.SetBinding(FilterNavbar.ClearCommandProperty, "ClearCommand");
        navbar.SetBinding(FilterNavbar.ClearTextProperty, "Strings[clear_all]");
        navbar.SetBinding(FilterNavbar.CloseCommandProperty, "CloseCommand");
        content.Children.Add(navbar);

        var datesLayout = new StackLayout { Margin = new Thickness(20d, 0d) };
        datesLayout.Children.Add(CreateLabel("Strings[beginning]"));
        var startDatePicker = new DatePickerWithPlaceholder { Margin = new Thickness(0d, 0d, 0d, 10d) };
        startDatePicker.SetBinding(DatePickerWithPlaceholder.DateProperty, "FilterForm.StartDate");
        startDatePicker.SetBinding(DatePickerWithPlaceholder.PickerTextProperty, "Strings[date_format]");
        datesLayout.Children.Add(startDatePicker);
        datesLayout.Children.Add(CreateLabel("Strings[end]"));
        var endDatePicker = new DatePickerWithPlaceholder();
        endDatePicker.SetBinding(DatePickerWithPlaceholder.DateProperty, "FilterForm.EndDate");
        endDatePicker.SetBinding(DatePickerWithPlaceholder.PickerTextProperty, "Strings[date_format]");
        datesLayout.Children.Add(endDatePicker);
        content.Children.Add(datesLayout);

        content.Children.Add(CreateSeparator());

        var categoriesLayout = new StackLayout { Margin = new Thickness(20d, 0d) };
        categoriesLayout.Children.Add(CreateLabel("Strings[grupa]"));
        var groupPicker = CreateDropdown("Groups", "FilterForm.Group");
        groupPicker.Margin = new Thickness(0d, 0d, 0d, 10d);
        categoriesLayout.Children.Add(groupPicker);
        categoriesLayout.Children.Add(CreateLabel("Strings[klasifikacija]"));
        categoriesLayout.Children.Add(CreateDropdown("Classifications", "FilterForm.Classification"));
        content.Children.Add(categoriesLayout);

        content.Children.Add(CreateSeparator());

        var statusLayout = new StackLayout { Margin = new Thickness(20d, 0d) };
        statusLayout.Children.Add(CreateLabel("Strings[status]"));
        statusLayout.Children.Add(CreateDropdown("Statuses", "FilterForm.Status"));
        content.Children.Add(statusLayout);

        var closedLayout = new StackLayout
        {
            Margin = new Thickness(40d, 20d, 40d, 50d),
            Orientation = StackOrientation.Horizontal
        };
        var closedLabel = CreateLabel("Strings[show_closed_reports]");
        closedLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
        closedLayout.Children.Add(closedLabel);

        var switchFrame = new Frame
        {
            Padding = new Thickness(0d),
            HasShadow = false
        };
        switch (Device.RuntimePlatform)
        {
            case Device.Android:
                switchFrame.BackgroundColor = Color.Transparent;
                break;
            case Device.iOS:
                switchFrame.BackgroundColor = GetResource<Color>("Disable");
                switchFrame.CornerRadius = 15f;
                break;
        }

        var resolvedSwitch = new Switch();
        resolvedSwitch.SetBinding(Switch.IsToggledProperty, "FilterForm.Resolved");
        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        var onState = new VisualState { Name = "On" };
        onState.Setters.Add(new Setter { Property = Switch.ThumbColorProperty, Value = GetResource<Color>("BtnNormal") });
        onState.Setters.Add(new Setter { Property = Switch.OnColorProperty, Value = GetResource<Color>("PrimaryDark") });
        commonStates.States.Add(onState);
        var offState = new VisualState { Name = "Off" };
        offState.Setters.Add(new Setter { Property = Switch.ThumbColorProperty, Value = GetResource<Color>("LightGray") });
        commonStates.States.Add(offState);
        VisualStateManager.GetVisualStateGroups(resolvedSwitch).Add(commonStates);
        switchFrame.Content = resolvedSwitch;
        closedLayout.Children.Add(switchFrame);
        content.Children.Add(closedLayout);

        var filterButton = new Button
        {
            Margin = new Thickness(20d, 0d),
            HeightRequest = 50d,
            FontAttributes = FontAttributes.None,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Style = GetResource<Style>("ButtonStyle"),
            TextTransform = TextTransform.None,
            VerticalOptions = LayoutOptions.StartAndExpand
        };
        filterButton.SetBinding(Button.CommandProperty, "FilterCommand");
        filterButton.SetBinding(Button.TextProperty, "Strings[filtriraj]");
        content.Children.Add(filterButton);

        grid.Children.Add(content);

        var progressDialog = new ProgressDialog();
        progressDialog.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
        progressDialog.SetBinding(ProgressDialog.MessageProperty, "Strings[loading]");
        grid.Children.Add(progressDialog);

        BaseContent.Add(grid);
    }
}
