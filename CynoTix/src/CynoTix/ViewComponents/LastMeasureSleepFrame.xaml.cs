/*
 * Displays a sleep score as an icon glyph on the inherited formatted label. Binding a value to
 * IconValueProperty triggers IconValuePropertyChanged, which passes the value as text to the
 * IconValue setter. The setter parses it and picks one of three glyph and color pairs by score
 * threshold. The constructor loads the XAML, initializes the inherited labels, then sets that
 * label's style class and padding.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastMeasureSleepFrame : LastMeasureValueFrame
    {
        public static readonly BindableProperty IconValueProperty =
            BindableProperty.Create(
                nameof(IconValue),
                typeof(string),
                typeof(LastMeasureSleepFrame),
                 string.Empty,
                BindingMode.Default,
                propertyChanged: IconValuePropertyChanged
                );

        /// <summary>
        /// Write-only, and hides the inherited member of the same name, so only this setter runs
        /// for this type.
        /// </summary>
        public new string IconValue
        {
            set
            {
                // A null or empty value, including the property's default, leaves the current
                // glyph and color unchanged.
                if (string.IsNullOrEmpty(value)) return;
                // Non-numeric text makes int.Parse throw a FormatException.
                int score = int.Parse(value);
                // For example, 30 takes this branch, 15 the next one, and 5 or any negative value
                // the last.
                if (score >= 24)
                {
                    GetFormattedLabel().Text = "\uF118";
                    GetFormattedLabel().TextColor = Color.FromHex("#2ecc71");
                }
                else if (score >= 12)
                {
                    GetFormattedLabel().Text = "\uF118";
                    GetFormattedLabel().TextColor = Color.FromHex("#f39c12");
                }
                else
                {
                    GetFormattedLabel().Text = "\uF119";
                    GetFormattedLabel().TextColor = Color.FromHex("#c0392b");
                }

            }
        }

        public LastMeasureSleepFrame(string key, string title, string icon, string unit, int width)
        {
            InitializeComponent();
            InitLabels(key, title, icon, unit, width);
            ((Xamarin.Forms.NavigableElement)GetFormattedLabel()).StyleClass = new List<string> { "FontAwesome" };
            GetFormattedLabel().Padding = new Thickness(5);

        }

        public static void IconValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            LastMeasureSleepFrame view = (LastMeasureSleepFrame)bindable;
            // A null new value becomes null here, which the setter ignores.
            view.IconValue = newValue?.ToString();
        }
    }
}
