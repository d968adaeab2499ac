// Stand-in for Syncfusion.SfRangeSlider.XForms (not served by NuGet here): a range slider view that
// keeps its range (nothing is drawn). Dragging the thumbs needs a person: the host sets RangeStart
// and RangeEnd ("range N FROM TO").
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public class SfRangeSlider : View
    {
        public static readonly BindableProperty RangeStartProperty =
            BindableProperty.Create(nameof(RangeStart), typeof(double), typeof(SfRangeSlider), 0d, BindingMode.TwoWay);

        public static readonly BindableProperty RangeEndProperty =
            BindableProperty.Create(nameof(RangeEnd), typeof(double), typeof(SfRangeSlider), 100d, BindingMode.TwoWay);

        public static readonly BindableProperty TrackColorProperty =
            BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty TrackSelectionColorProperty =
            BindableProperty.Create(nameof(TrackSelectionColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty LabelColorProperty =
            BindableProperty.Create(nameof(LabelColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty KnobColorProperty =
            BindableProperty.Create(nameof(KnobColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public double RangeStart
        {
            get { return (double)GetValue(RangeStartProperty); }
            set { SetValue(RangeStartProperty, value); }
        }

        public double RangeEnd
        {
            get { return (double)GetValue(RangeEndProperty); }
            set { SetValue(RangeEndProperty, value); }
        }

        public Color TrackColor
        {
            get { return (Color)GetValue(TrackColorProperty); }
            set { SetValue(TrackColorProperty, value); }
        }

        public Color TrackSelectionColor
        {
            get { return (Color)GetValue(TrackSelectionColorProperty); }
            set { SetValue(TrackSelectionColorProperty, value); }
        }

        public Color LabelColor
        {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }

        public Color KnobColor
        {
            get { return (Color)GetValue(KnobColorProperty); }
            set { SetValue(KnobColorProperty, value); }
        }

        public Orientation Orientation { get; set; }
        public bool ShowRange { get; set; }
        public TickPlacement TickPlacement { get; set; }
        public int ToolTipPrecision { get; set; }
        public double TickFrequency { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public bool ShowValueLabel { get; set; }
        public double StepFrequency { get; set; }
    }

    /// <summary>
    /// Horizontal is the only value in this stub. Syncfusion also has Vertical.
    /// </summary>
    public enum Orientation
    {
        Horizontal
    }

    public enum TickPlacement
    {
        BottomRight
    }
}
