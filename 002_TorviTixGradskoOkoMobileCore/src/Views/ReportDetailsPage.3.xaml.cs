using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class ReportDetailsPage : BaseContentPage
    {
        /// <summary>
        /// Builds the form in code; binding paths resolve against the page's BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, "Title");

            var previousButton = new Button();
            previousButton.SetBinding(Button.CommandProperty, "PreviousStepCommand");

            var versionLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            versionLabel.SetBinding(Label.TextProperty, "VersionAndCopyright");

            var closeButton = new Button();
            closeButton.SetBinding(Button.CommandProperty, "CloseReportCommand");

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { previousButton, versionLabel, closeButton }
            };

            var detailsLabel = new Label();
            detailsLabel.SetBinding(Label.TextProperty, "Strings[noticed_details]");

            var objectPicker = new Picker();
            objectPicker.SetBinding(Picker.TitleProperty, "ObjectTitle");
            objectPicker.SetBinding(IsVisibleProperty, "IsObjectPickerVisible");
            objectPicker.SetBinding(Picker.ItemsSourceProperty, "Report.Details.Objects");
            objectPicker.SetBinding(Picker.SelectedItemProperty, "SelectedObject");

            var groupPicker = new Picker();
            groupPicker.SetBinding(Picker.TitleProperty, "GroupTitle");
            groupPicker.SetBinding(Picker.ItemsSourceProperty, "Report.Details.Groups");
            groupPicker.SetBinding(Picker.SelectedItemProperty, "SelectedGroup");

            var classificationPicker = new Picker();
            classificationPicker.SetBinding(Picker.TitleProperty, "ClassificationTitle");
            classificationPicker.SetBinding(IsVisibleProperty, "IsClassificationAvailable");
            classificationPicker.SetBinding(Picker.ItemsSourceProperty, "Report.Details.Classifications");
            classificationPicker.SetBinding(Picker.SelectedItemProperty, "SelectedClassification");

            var subjectEntry = new Entry();
            subjectEntry.SetBinding(Entry.PlaceholderProperty, "TenantSubject");
            subjectEntry.SetBinding(Entry.TextProperty, "Report.Details.Subject");

            var descriptionEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            descriptionEditor.SetBinding(Editor.PlaceholderProperty, "TenantDescription");
            descriptionEditor.SetBinding(Editor.TextProperty, "Report.Details.Description");

            var autoForwardSwitch = new Switch();
            autoForwardSwitch.SetBinding(Switch.IsToggledProperty, "IsAutoForwarded");

            var autoForwardLabel = new Label { VerticalOptions = LayoutOptions.Center };
            autoForwardLabel.SetBinding(Label.TextProperty, "Strings[automatsko_proslijedivanje_odgovornim]");

            var autoForwardLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { autoForwardSwitch, autoForwardLabel }
            };
            autoForwardLayout.SetBinding(IsVisibleProperty, "IsAutoForwardingAvailable");

            var sendButton = new Button();
            sendButton.SetBinding(Button.CommandProperty, "SendReportCommand");

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        header,
                        detailsLabel,
                        objectPicker,
                        groupPicker,
                        classificationPicker,
                        subjectEntry,
                        descriptionEditor,
                        autoForwardLayout,
                        sendButton
                    }
                }
            };
        }
    }
}
