using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Extensions
{
    /// <summary>
    /// Loads an image embedded in the core under Resources/Images by its file name, e.g.
    /// {extensions:ImageResource Source=camera.png}. Needs no service provider.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        private const string ResourcePrefix = "TorviTix.GradskoOko.Mobile.Core.Resources.Images.";

        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Source))
            {
                return null;
            }

            return ImageSource.FromResource(ResourcePrefix + Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
