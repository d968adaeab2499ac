/*
 * XAML markup extension that yields an ImageSource for the embedded resource named by ResourceId,
 * or null when ResourceId is blank.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTro.Helpers
{
    class EmbeddedImageMarkupExtesion : IMarkupExtension
    {
        public string ResourceId { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if(string.IsNullOrWhiteSpace(ResourceId))
            {
                return null;
            }

            return ImageSource.FromResource(ResourceId);
        }
    }
}
