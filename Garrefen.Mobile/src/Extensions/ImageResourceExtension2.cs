/*
 * XAML markup extension that takes Source as its content property. It returns no image when Source
 * is unset, and otherwise returns a FileImageSource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile.Extensions
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension2 : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            var imageSource = new FileImageSource
            {
                File = string.Empty
            };

            return imageSource;
        }
    }
}
