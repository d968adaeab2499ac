// Stand-in for Syncfusion.SfProgressBar.XForms (not served by NuGet here): a circular progress view
// that keeps its values (nothing is drawn). Its Content view takes the bar as parent and its
// BindingContext, so bindings and resources inside it work.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public class ProgressBarBase : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBarBase), 0d);

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(ProgressBarBase), 0d);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(ProgressBarBase), 100d);

        public static readonly BindableProperty ProgressColorProperty =
            BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressBarBase), Color.Default);

        public static readonly BindableProperty TrackColorProperty =
            BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(ProgressBarBase), Color.Default);

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        public Color TrackColor
        {
            get { return (Color)GetValue(TrackColorProperty); }
            set { SetValue(TrackColorProperty, value); }
        }
    }

    public class SfCircularProgressBar : ProgressBarBase
    {
        public static readonly BindableProperty ShowProgressValueProperty =
            BindableProperty.Create(nameof(ShowProgressValue), typeof(bool), typeof(SfCircularProgressBar), true);

        public static readonly BindableProperty IndicatorOuterRadiusProperty =
            BindableProperty.Create(nameof(IndicatorOuterRadius), typeof(double), typeof(SfCircularProgressBar), 1d);

        public static readonly BindableProperty IndicatorInnerRadiusProperty =
            BindableProperty.Create(nameof(IndicatorInnerRadius), typeof(double), typeof(SfCircularProgressBar), 0.75d);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(SfCircularProgressBar), null, propertyChanged: OnContentChanged);

        public bool ShowProgressValue
        {
            get { return (bool)GetValue(ShowProgressValueProperty); }
            set { SetValue(ShowProgressValueProperty, value); }
        }

        public double IndicatorOuterRadius
        {
            get { return (double)GetValue(IndicatorOuterRadiusProperty); }
            set { SetValue(IndicatorOuterRadiusProperty, value); }
        }

        public double IndicatorInnerRadius
        {
            get { return (double)GetValue(IndicatorInnerRadiusProperty); }
            set { SetValue(IndicatorInnerRadiusProperty, value); }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null)
                SetInheritedBindingContext(Content, BindingContext);
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var bar = (SfCircularProgressBar)bindable;
            if (oldValue is View oldView)
                oldView.Parent = null;
            if (newValue is View newView)
                newView.Parent = bar;
        }
    }
}
