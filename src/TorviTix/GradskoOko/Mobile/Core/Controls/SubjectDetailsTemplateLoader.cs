using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// Builds the subject page's tab header for new ControlTemplate(loader.LoadDataTemplate): a
    /// framed icon whose background and image follow the templated tab item's
    /// CurrentBadgeBackgroundColor and CurrentIcon.
    /// </summary>
    public class SubjectDetailsTemplateLoader
    {
        /// <summary>
        /// The page the template belongs to.
        /// </summary>
        public object root;

        /// <summary>
        /// The template, the resources and the page around it; resources are looked up here
        /// first, then in the application.
        /// </summary>
        public object[] parentValues;

        public object LoadDataTemplate()
        {
            var icon = new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            icon.SetBinding(Image.SourceProperty, new Binding("CurrentIcon", source: RelativeBindingSource.TemplatedParent));

            var frame = new Frame
            {
                Margin = new Thickness(-0.5, -0.5, -0.5, 2),
                Padding = new Thickness(10),
                BorderColor = (Color)FindResource("Accent"),
                CornerRadius = 0,
                HasShadow = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = icon
            };
            frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CurrentBadgeBackgroundColor", source: RelativeBindingSource.TemplatedParent));
            return frame;
        }

        private object FindResource(string key)
        {
            foreach (var parent in parentValues ?? new[] { root })
            {
                var resources = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                if (resources != null && resources.TryGetValue(key, out var value))
                {
                    return value;
                }
            }

            // TryGetValue also searches dictionaries merged into merged ones; the indexer does not.
            Application.Current.Resources.TryGetValue(key, out var found);
            return found;
        }
    }
}
