/*
 * Displays one measurement as a tile: the latest value, optional min and max, a reading time, and
 * an icon whose color marks an out-of-range reading. Each bindable property has a change callback
 * that casts the bindable to this frame and passes the new value to a write-only setter, which
 * writes straight into the XAML labels. Calling those CLR setters directly updates the labels but
 * leaves the stored bindable values unchanged. Range colors come from application resources at
 * construction, and a tap on the icon is re-raised as IconTapped with the tile as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastMeasureValueFrame : Frame
    {
        /// <summary>
        /// Assigned by InitLabels, so handlers of IconTapped can read it from the sender to know
        /// which tile raised the event.
        /// </summary>
        public string Key;

        #region formatted value
        public static readonly BindableProperty FormattedValueProperty =
          BindableProperty.Create("FormattedValue", typeof(string), typeof(LastMeasureValueFrame),
            "", propertyChanged: FormattedValuePropertyChanged);

        public string FormattedValue
        {
            // A missing value shows as a dash, so both null and "" give "-" rather than a blank
            // label.
            set { lblFormattedValue.Text = string.IsNullOrEmpty(value) ? "-" : value; }
        }

        public static void FormattedValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastMeasureValueFrame)bindable;
            // newValue?.ToString() maps a null value to null, which the setter then shows as "-".
            control.FormattedValue = newValue?.ToString();
        }
        #endregion

        #region formatted min value

        public static readonly BindableProperty FormattedMinValueProperty =
          BindableProperty.Create("FormattedMinValue", typeof(string), typeof(LastMeasureValueFrame),
            "", propertyChanged: FormattedMinValuePropertyChanged);

        public string FormattedMinValue
        {
            set
            {
                this.lblFormattedMinValue.Text = value;
                // The min icon shows only beside a real value; null or "" clears the label text
                // and hides the icon.
                this.lblIcoMinValue.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        private static void FormattedMinValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastMeasureValueFrame)bindable;
            control.FormattedMinValue = newValue?.ToString();
        }
        #endregion

        #region formatted max value
        public static readonly BindableProperty FormattedMaxValueProperty =
          BindableProperty.Create("FormattedMaxValue", typeof(string), typeof(LastMeasureValueFrame),
            "", propertyChanged: FormattedMaxValuePropertyChanged);

        public string FormattedMaxValue
        {
            set
            {
                this.lblFormattedMaxValue.Text = value;
                // Same rule as the min value: the max icon is hidden whenever the text is null or
                // empty.
                this.lblIcoMaxValue.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        private static void FormattedMaxValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastMeasureValueFrame)bindable;
            control.FormattedMaxValue = newValue?.ToString();
        }
        #endregion

        #region timestamp
        public static readonly BindableProperty TimestampProperty =
          BindableProperty.Create("Timestamp", typeof(DateTime), typeof(LastMeasureValueFrame),
            defaultValue: null, propertyChanged: TimestampPropertyChanged);

        public DateTime Timestamp
        {
            // Gives e.g. "05 Mar 14:30". The month abbreviation follows the current culture, and
            // the year and seconds are dropped. An emptied tile (no reading) shows no time.
            set { this.lblTimestamp.Text = value == default ? "" : value.ToString("dd MMM HH:mm"); }
        }

        private static void TimestampPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastMeasureValueFrame)bindable;
            // The property is declared as DateTime, so newValue is unboxed here; default(DateTime)
            // produces an empty time label.
            control.Timestamp = (DateTime)newValue;
        }
        #endregion

        #region overRange
        public static readonly BindableProperty OverRangeProperty =
          BindableProperty.Create("OverRange", typeof(bool), typeof(LastMeasureValueFrame),
            false, propertyChanged: OverRangePropertyChanged);

        public void SetOverRange(bool overRange)
        {
            // True picks the cached DangerColor resource, false the cached PrimaryColor, both
            // loaded by InitColors.
            cmdIcon.TextColor = overRange ? _overRangeColor : _inRangeColor;
        }

        private static void OverRangePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastMeasureValueFrame)bindable;
            control.SetOverRange((bool)newValue);
        }
        #endregion

        #region constructors

        public LastMeasureValueFrame()
        {
            // Colors are read before anything else, so the fields are already set by the time
            // SetOverRange reads them.
            InitColors();
            InitializeComponent();
        }

        public LastMeasureValueFrame(string key, string title, string icon, string unit, int width)
        {
            InitColors();
            InitializeComponent();
            // InitLabels must follow InitializeComponent because it writes to the named XAML
            // elements, which are assigned only there.
            InitLabels(key, title, icon, unit, width);
        }

        /// <summary>
        /// Hands out the value label itself; later FormattedValue changes still overwrite its Text.
        /// </summary>
        public Label GetFormattedLabel()
        {
            return lblFormattedValue;
        }

        private void InitColors()
        {
            object overRangeColor;
            // TryGetValue leaves the out value null when the key is absent, and unboxing null to
            // Color then throws, so both keys must exist and hold Color values.
            Application.Current.Resources.TryGetValue("DangerColor", out overRangeColor);
            _overRangeColor = (Color)overRangeColor;

            object inRangeColor;
            Application.Current.Resources.TryGetValue("PrimaryColor", out inRangeColor);
            _inRangeColor = (Color)inRangeColor;
        }

        public void InitLabels(string key, string title, string icon, string unit, int width)
        {
            cmdIcon.Text = icon;
            lblUnit.Text = unit;
            // Titles show upper-cased using the current culture, e.g. "heart rate" becomes "HEART
            // RATE"; null becomes "".
            lblTitle.Text = string.IsNullOrEmpty(title) ? "" : title.ToUpper();

            // The same width goes to the frame and to its bottom border so the line spans the
            // whole tile.
            WidthRequest = width;
            bxvBorderBottom.WidthRequest = width;

            Key = key;
        }
        #endregion

        #region taped color
        private Color _overRangeColor;
        private Color _inRangeColor;

        public event EventHandler IconTapped;

        public void cmdIcon_Clicked(object sender, EventArgs e)
        {
            // Re-raised with this tile as sender instead of the icon, passing the original event
            // args through unchanged.
            IconTapped?.Invoke(this, e);
        }
        #endregion
    }
}
