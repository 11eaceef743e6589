/*
 * Builds the subject page's view tree in code: a navbar, a status-action row that collapses to
 * zero height when CanUpdateCaseStatus is false, and a tab view of details, images and chat,
 * covered by a busy overlay.
 */
using TorviTix.GradskoOko.Mobile.Core.Controls;
using TorviTix.GradskoOko.Mobile.Core.Controls.Navbars;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Prism.Mvvm;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectPage : BaseContentPage
    {
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();

            var tabStripBackground = new Frame
            {
                BackgroundColor = (Color)FindResource("Accent"),
                BorderColor = (Color)FindResource("Accent"),
                HasShadow = false,
                CornerRadius = 1f
            };
            resources.Add("TabStripBackground", tabStripBackground);

            var subjectDetailsLoader = new SubjectDetailsTemplateLoader { root = this };
            var subjectDetailsTemplate = new ControlTemplate(subjectDetailsLoader.LoadDataTemplate);
            subjectDetailsLoader.parentValues = new object[] { subjectDetailsTemplate, resources, this };
            resources.Add("SubjectDetailsTemplate", subjectDetailsTemplate);

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Resources = resources;

            var rootGrid = new Grid
            {
                BackgroundColor = (Color)FindResource("White"),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var statusHiddenTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("CanUpdateCaseStatus"),
                Value = "False"
            };
            statusHiddenTrigger.Setters.Add(new Setter
            {
                Property = Grid.RowDefinitionsProperty,
                Value = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = 0 },
                    new RowDefinition { Height = GridLength.Star }
                }
            });
            rootGrid.Triggers.Add(statusHiddenTrigger);

            var navbar = new FilterSortNavbar();
            Grid.SetRow(navbar, 0);
            navbar.SetBinding(FilterSortNavbar.BackCommandProperty, "BackCommand");
            navbar.SetValue(FilterSortNavbar.IsFilterableProperty, false);
            rootGrid.Children.Add(navbar);

            var statusActions = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(statusActions, 1);
            statusActions.SetBinding(IsVisibleProperty, "CanUpdateCaseStatus");

            var solveLabel = new Label
            {
                FontSize = 18,
                Style = (Style)FindResource("RegularLabelStyle"),
                TextColor = (Color)FindResource("Accent"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            solveLabel.SetBinding(Label.TextProperty, "Strings[solve]");
            var solveTap = new TapGestureRecognizer { CommandParameter = CaseStatus.Resolved };
            solveTap.SetBinding(TapGestureRecognizer.CommandProperty, "SolveCaseCommand");
            solveLabel.GestureRecognizers.Add(solveTap);
            statusActions.Children.Add(solveLabel);

            var rejectLabel = new Label
            {
                FontSize = 18,
                Style = (Style)FindResource("RegularLabelStyle"),
                TextColor = (Color)FindResource("Accent"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            rejectLabel.SetBinding(Label.TextProperty, "Strings[reject]");
            var rejectTap = new TapGestureRecognizer { CommandParameter = CaseStatus.Refused };
            rejectTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseCaseCommand");
            rejectLabel.GestureRecognizers.Add(rejectTap);
            statusActions.Children.Add(rejectLabel);

            rootGrid.Children.Add(statusActions);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = (Color)FindResource("White"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 80 },
                    new RowDefinition { Height = 55 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(contentGrid, 2);

            var headerGrid = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = (Color)FindResource("LightGray"),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 7 },
                    new ColumnDefinition { Width = 0 },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 5 },
                    new RowDefinition { Height = 17 },
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 83 }
                }
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetRowSpan(headerGrid, 2);

            var statusMarker = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(statusMarker, 1);
            Grid.SetRowSpan(statusMarker, 2);
            Grid.SetColumn(statusMarker, 0);
            statusMarker.SetBinding(BackgroundColorProperty, "Case.StatusColor");
            headerGrid.Children.Add(statusMarker);

            var subjectLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                MaxLines = 1,
                TextColor = (Color)FindResource("DarkGray")
            };
            Grid.SetRow(subjectLabel, 1);
            Grid.SetColumn(subjectLabel, 2);
            subjectLabel.SetBinding(Label.TextProperty, "Case.Subject");
            headerGrid.Children.Add(subjectLabel);

            var descriptionHeaderLabel = new Label
            {
                FontSize = 12,
                MaxLines = 3,
                TextColor = (Color)FindResource("Gray")
            };
            Grid.SetRow(descriptionHeaderLabel, 2);
            Grid.SetColumn(descriptionHeaderLabel, 2);
            descriptionHeaderLabel.SetBinding(Label.TextProperty, "Case.DescriptionHeader");
            headerGrid.Children.Add(descriptionHeaderLabel);

            contentGrid.Children.Add(headerGrid);

            var tabView = new TabView
            {
                Margin = new Thickness(18, 0, 18, 20),
                TabStripBackgroundView = (View)FindResource("TabStripBackground"),
                TabStripPlacement = TabStripPlacement.Top,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(tabView, 1);
            Grid.SetRowSpan(tabView, 2);

            var detailsView = new SubjectDetailsView();
            detailsView.SetBinding(SubjectDetailsView.DescriptionProperty, "Case.Description");
            detailsView.SetBinding(SubjectDetailsView.DescriptionTitleProperty, "Strings[description]");
            detailsView.SetBinding(SubjectDetailsView.LocationProperty, "Case.Address.Localitiy");
            detailsView.SetBinding(SubjectDetailsView.LocationTitleProperty, "Strings[location]");
            detailsView.SetBinding(SubjectDetailsView.ReporterProperty, "Case.User");
            detailsView.SetBinding(SubjectDetailsView.ReporterTitleProperty, "Strings[reporter]");

            var detailsTab = new TabViewItem
            {
                BadgeBackgroundColor = (Color)FindResource("White"),
                BadgeBackgroundColorSelected = (Color)FindResource("Accent"),
                ControlTemplate = (ControlTemplate)FindResource("SubjectDetailsTemplate"),
                HeightRequest = 32,
                Icon = LoadImage("ic_assignment_accent.png"),
                IconSelected = LoadImage("ic_assignment_white_24dp.png"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = detailsView
            };
            tabView.TabItems.Add(detailsTab);

            var imagesView = new SubjectImagesView();
            imagesView.SetBinding(SubjectImagesView.ImagesProperty, "Images");

            var imagesTab = new TabViewItem
            {
                BadgeBackgroundColor = (Color)FindResource("White"),
                BadgeBackgroundColorSelected = (Color)FindResource("Accent"),
                ControlTemplate = (ControlTemplate)FindResource("SubjectDetailsTemplate"),
                HeightRequest = 32,
                Icon = LoadImage("ic_collections_accent.png"),
                IconSelected = LoadImage("ic_collections_white_24dp.png"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = imagesView
            };
            tabView.TabItems.Add(imagesTab);

            var chatTab = new TabViewItem
            {
                BadgeBackgroundColor = (Color)FindResource("White"),
                BadgeBackgroundColorSelected = (Color)FindResource("Accent"),
                ControlTemplate = (ControlTemplate)FindResource("SubjectDetailsTemplate"),
                HeightRequest = 32,
                Icon = LoadImage("ic_forum_accent.png"),
                IconSelected = LoadImage("ic_forum_white_24dp.png")
            };
            chatTab.MeasureInvalidated += ChatView_MeasureInvalidated;
            chatTab.VerticalOptions = LayoutOptions.FillAndExpand;
            chatTab.Content = new SubjectChatView();
            tabView.TabItems.Add(chatTab);

            contentGrid.Children.Add(tabView);
            rootGrid.Children.Add(contentGrid);

            var progressDialog = new ProgressDialog();
            Grid.SetRow(progressDialog, 0);
            Grid.SetRowSpan(progressDialog, 3);
            progressDialog.SetBinding(IsVisibleProperty, "IsBusy");
            progressDialog.SetBinding(ProgressDialog.MessageProperty, "Strings[loading]");
            rootGrid.Children.Add(progressDialog);

            BaseContent.Add(rootGrid);
        }

        private object FindResource(string key)
        {
            // Page resources take precedence over application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        private static ImageSource LoadImage(string source)
        {
            var extension = new ImageResourceExtension { Source = source };
            // No service provider is passed, so the extension resolves the image from its Source
            // alone.
            return (ImageSource)extension.ProvideValue(null);
        }
    }
}
