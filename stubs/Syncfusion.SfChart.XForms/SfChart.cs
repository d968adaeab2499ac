// Stand-in for Syncfusion.SfChart.XForms (not served by NuGet here): a chart view that holds its
// axes, series and annotations (nothing is drawn; the host's screen prints them). Axes, series and label styles are
// BindableObjects that take the chart's BindingContext, so XAML and {Binding} work on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty =
            BindableProperty.Create(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart), null, propertyChanged: OnChildChanged);

        public static readonly BindableProperty SecondaryAxisProperty =
            BindableProperty.Create(nameof(SecondaryAxis), typeof(RangeAxisBase), typeof(SfChart), null, propertyChanged: OnChildChanged);

        public SfChart()
        {
            Series = new ChartSeriesCollection();
            Series.CollectionChanged += OnSeriesChanged;
            ChartAnnotations = new ChartAnnotationCollection();
        }

        public ChartAxis PrimaryAxis
        {
            get { return (ChartAxis)GetValue(PrimaryAxisProperty); }
            set { SetValue(PrimaryAxisProperty, value); }
        }

        public RangeAxisBase SecondaryAxis
        {
            get { return (RangeAxisBase)GetValue(SecondaryAxisProperty); }
            set { SetValue(SecondaryAxisProperty, value); }
        }

        public ChartSeriesCollection Series { get; }

        public ChartAnnotationCollection ChartAnnotations { get; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Inherit(PrimaryAxis);
            Inherit(SecondaryAxis);
            foreach (var series in Series)
                Inherit(series);
        }

        static void OnChildChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfChart)bindable).Inherit(newValue as ChartAxis);
        }

        void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (ChartSeries series in e.NewItems)
                Inherit(series);
        }

        void Inherit(BindableObject child)
        {
            if (child == null)
                return;
            SetInheritedBindingContext(child, BindingContext);
            if (child is ChartAxis axis && axis.LabelStyle != null)
                SetInheritedBindingContext(axis.LabelStyle, BindingContext);
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartAnnotationCollection : ObservableCollection<ChartAnnotation>
    {
    }

    // Axes

    public abstract class ChartAxis : BindableObject
    {
        public ChartAxisLabelStyle LabelStyle { get; set; } = new ChartAxisLabelStyle();

        public double LabelRotationAngle { get; set; }
    }

    public abstract class RangeAxisBase : ChartAxis
    {
    }

    public class NumericalAxis : RangeAxisBase
    {
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double?), typeof(NumericalAxis), null);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double?), typeof(NumericalAxis), null);

        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double? Interval { get; set; }

        public ObservableCollection<NumericalStripLine> StripLines { get; } = new ObservableCollection<NumericalStripLine>();
    }

    public class DateTimeAxis : RangeAxisBase
    {
        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }

        public double Interval { get; set; } = double.NaN;

        public DateTimeIntervalType IntervalType { get; set; }
    }

    public enum DateTimeIntervalType
    {
        /// <summary>
        /// Only Hours exists here, so an unset IntervalType reads as Hours. Syncfusion also has
        /// Auto, its default, and the other time units.
        /// </summary>
        Hours
    }

    public class NumericalStripLine
    {
        public double Start { get; set; }

        public double Width { get; set; }

        public Color FillColor { get; set; }
    }

    // Label styles

    public class ChartLabelStyle : BindableObject
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartLabelStyle), Color.Default);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public string LabelFormat { get; set; }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
    }

    // Series

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public ChartColorModel ColorModel { get; set; }

        public ChartDataMarker DataMarker { get; set; }

        public double StrokeWidth { get; set; }

        public bool EnableTooltip { get; set; }

        public bool EnableAnimation { get; set; }
    }

    public abstract class CartesianSeries : ChartSeries
    {
        public string XBindingPath { get; set; }

        public string YBindingPath { get; set; }
    }

    public class LineSeries : CartesianSeries
    {
    }

    public class SplineSeries : CartesianSeries
    {
    }

    public class ColumnSeries : CartesianSeries
    {
    }

    public class ChartDataMarker
    {
        public bool ShowLabel { get; set; }

        public bool ShowMarker { get; set; }

        public DataMarkerType MarkerType { get; set; }

        public double MarkerWidth { get; set; }

        public double MarkerHeight { get; set; }
    }

    /// <summary>
    /// Ellipse is the only marker shape in this stub. Syncfusion also offers other shapes.
    /// </summary>
    public enum DataMarkerType
    {
        Ellipse
    }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }

        public IList<Color> CustomBrushes { get; set; }
    }

    public enum ChartColorPalette
    {
        Custom
    }

    // Annotations

    public abstract class ChartAnnotation
    {
        public ChartCoordinateUnit CoordinateUnit { get; set; }
    }

    public enum ChartCoordinateUnit
    {
        Axis
    }

    public class RectangleAnnotation : ChartAnnotation
    {
        public object X1 { get; set; }

        public object X2 { get; set; }

        public double Y1 { get; set; }

        public double Y2 { get; set; }

        public string Text { get; set; }

        public Color StrokeColor { get; set; }
    }

    public class ViewAnnotation : ChartAnnotation
    {
        public object X1 { get; set; }

        public double Y1 { get; set; }

        public View View { get; set; }
    }
}
