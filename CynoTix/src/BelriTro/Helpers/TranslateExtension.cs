/*
 * XAML markup extension that replaces a resource key with its localized text, or keeps the key
 * itself when no entry exists. AppendText is added after one space, and UpperCase converts the
 * result using the current culture.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CynoTix.assets.resources;

namespace BelriTro.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }
        public string AppendText { get; set; }
        public bool UpperCase { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            string output = Languages.ResourceManager.GetString(Text);
            if (output == null)
                output = Text;

            output = output  + (string.IsNullOrEmpty(AppendText) ? "" : " " + AppendText);

            if (UpperCase)
                output = output.ToUpper();

            return output;
        }
    }
}
