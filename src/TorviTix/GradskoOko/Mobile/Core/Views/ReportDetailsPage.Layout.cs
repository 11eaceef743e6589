/*
 * Builds the report-details page in code: background, nav bar, a header/fields/next-button grid
 * and an upload progress overlay share one grid cell inside a scroll view. Controls bind by path
 * to the autowired view model.
 */
using TorviTix.GradskoOko.Mobile.Core.Controls;
using TorviTix.GradskoOko.Mobile.Core.Controls.Entries;
using TorviTix.GradskoOko.Mobile.Core.Controls.Pickers;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDetailsPage : BaseContentPage
    {
        public ReportDetailsPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, "Title");
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);

            var background = new GradskoOkoBackgroundView();
            background.SetValue(GradskoOkoBackgroundView.IsEyeVisibleProperty, false);
            background.SetBinding(GradskoOkoBackgroundView.VersionProperty, "VersionAndCopyright");

            var navBar = new CustomNavBar();
            navBar.SetBinding(CustomNavBar.BackCommandProperty, "PreviousStepCommand");
            navBar.SetBinding(CustomNavBar.CloseCommandProperty, "CloseReportCommand");
            navBar.SetValue(CustomNavBar.IsBackVisibleProperty, true);
            navBar.SetValue(CustomNavBar.IsCloseVisibleProperty, true);

            var headerLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 50),
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("White"),
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerLabel, 0);
            headerLabel.SetBinding(Label.TextProperty, "Strings[noticed_details]");

            var objectPicker = CreatePicker("ObjectTitle", "Report.Details.Objects", "SelectedObject");
            objectPicker.SetBinding(VisualElement.IsVisibleProperty, "IsObjectPickerVisible");

            var groupPicker = CreatePicker("GroupTitle", "Report.Details.Groups", "SelectedGroup");

            var classificationPicker = CreatePicker("ClassificationTitle", "Report.Details.Classifications", "SelectedClassification");
            classificationPicker.SetBinding(VisualElement.IsVisibleProperty, "IsClassificationAvailable");

            var subjectEntry = new EntryWithPadding
            {
                Style = GetResource<Style>("ReportEntryStyle")
            };
            subjectEntry.SetBinding(EntryWithPadding.PlaceholderProperty, "TenantSubject");
            subjectEntry.SetBinding(EntryWithPadding.TextProperty, "Report.Details.Subject");

            var descriptionEntry = new EntryWithPadding
            {
                HeightRequest = 96,
                Style = GetResource<Style>("ReportEntryStyle")
            };
            descriptionEntry.SetValue(EntryWithPadding.EntryReturnTypeProperty, ReturnType.Done);
            descriptionEntry.SetBinding(EntryWithPadding.PlaceholderProperty, "TenantDescription");
            descriptionEntry.SetBinding(EntryWithPadding.TextProperty, "Report.Details.Description");

            var autoForwardCheckBox = new CheckBox
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = GetResource<Color>("White")
            };
            autoForwardCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsAutoForwarded");

            var autoForwardLabel = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                TextColor = GetResource<Color>("White"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            autoForwardLabel.SetBinding(Label.TextProperty, "Strings[automatsko_proslijedivanje_odgovornim]");

            var autoForwardLayout = new StackLayout
            {
                Margin = new Thickness(15, 10, 15, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            autoForwardLayout.SetBinding(VisualElement.IsVisibleProperty, "IsAutoForwardingAvailable");
            autoForwardLayout.Children.Add(autoForwardCheckBox);
            autoForwardLayout.Children.Add(autoForwardLabel);

            var detailsLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(detailsLayout, 1);
            detailsLayout.Children.Add(objectPicker);
            detailsLayout.Children.Add(groupPicker);
            detailsLayout.Children.Add(classificationPicker);
            detailsLayout.Children.Add(subjectEntry);
            detailsLayout.Children.Add(descriptionEntry);
            detailsLayout.Children.Add(autoForwardLayout);

            var nextButton = new Button
            {
                Style = GetResource<Style>("ButtonStyle")
            };
            Grid.SetRow(nextButton, 2);
            nextButton.SetBinding(Button.CommandProperty, "SendReportCommand");
            nextButton.SetBinding(Button.TextProperty, "Strings[next]");

            var contentGrid = new Grid
            {
                Margin = new Thickness(15, 50, 15, 20),
                Padding = new Thickness(0, 0, 0, 5),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("95, *, 55")
            };
            contentGrid.Children.Add(headerLabel);
            contentGrid.Children.Add(detailsLayout);
            contentGrid.Children.Add(nextButton);

            var progressDialog = new ProgressBarDialog();
            progressDialog.SetBinding(VisualElement.IsVisibleProperty, "IsUploading");
            progressDialog.SetBinding(ProgressBarDialog.MessageProperty, "Strings[uploading]");
            progressDialog.SetBinding(ProgressBarDialog.ProgressProperty, "UploadProgress");

            var rootGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*"),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootGrid.Children.Add(background);
            rootGrid.Children.Add(navBar);
            rootGrid.Children.Add(contentGrid);
            rootGrid.Children.Add(progressDialog);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = rootGrid
            };

            BaseContent.Add(scrollView);
        }

        /// <summary>
        /// Each picker shows its items' Name property, and its selection binds two-way, so the view
        /// model can both preset and receive the chosen item.
        /// </summary>
        private DropdownPicker CreatePicker(string titlePath, string itemsPath, string selectedItemPath)
        {
            var picker = new DropdownPicker
            {
                Margin = new Thickness(15, 0),
                BackgroundColor = GetResource<Color>("White"),
                FontSize = 18,
                HeightRequest = 50,
                ItemDisplayBinding = new Binding("Name"),
                TextColor = GetResource<Color>("HintText"),
                TitleColor = GetResource<Color>("HintText")
            };
            picker.SetValue(DropdownPicker.ImageProperty, "triangle");
            picker.SetBinding(Picker.TitleProperty, titlePath);
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedItemPath, BindingMode.TwoWay));
            return picker;
        }

        /// <summary>
        /// Page resources win over application resources; a key missing from both throws from the
        /// application dictionary, and a wrong type throws on the cast.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            return (T)Application.Current.Resources[key];
        }
    }
}
