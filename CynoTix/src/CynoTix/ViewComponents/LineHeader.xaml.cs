/*
 * Shows a header bar with a title, icon, status text, progress bar and back button, all of which
 * are controls built by InitializeComponent. Each bindable property has a static changed callback
 * that casts the bindable to LineHeader and sets the matching CLR property. That property then
 * writes the value straight into its child control, and its getter reads the value back from that
 * control. A back-button click is reported to listeners as a PropertyChanged event named
 * NavigateBack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineHeader : ContentView
    {
        /// <summary>
        /// Changed callbacks run only when a new value differs from the current one, so these
        /// defaults are not pushed into the controls.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LineHeader), "", BindingMode.Default, null, TitlePropertyChanged);
        public static BindableProperty IconTextProperty = BindableProperty.Create(nameof(IconText), typeof(string), typeof(LineHeader), "", BindingMode.Default, null, IconTextPropertyChanged);
        public static BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(LineHeader), Color.Accent, BindingMode.Default, null, IconColorPropertyChanged);
        public static BindableProperty StatusProperty = BindableProperty.Create(nameof(Status), typeof(string), typeof(LineHeader), "", BindingMode.Default, null, StatusPropertyChanged);
        public static BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(LineHeader), 0.0d, BindingMode.Default, null, ProgressPropertyChanged);
        public static BindableProperty BackButtonVisibleProperty = BindableProperty.Create(nameof(BackButtonVisible), typeof(bool), typeof(LineHeader), true, BindingMode.Default, null, BackButtonVisiblePropertyChanged);

        public double Progress
        {
            get { return PgrProgress.Progress; }
            set
            {
                PgrProgress.Progress = value;
                // The bar shows only while progress is strictly between 0 and 1: 0.5 shows it,
                // while 0 and 1 both hide it.
                PgrProgress.IsVisible = (value > 0D & value < 1D);
            }
        }


        public string Title
        {
            get { return LblTitle.Text; }
            set { LblTitle.Text = string.IsNullOrEmpty(value) ? "" : value.ToUpper(); }
        }


        public string IconText
        {
            get { return LblIcon.Text; }
            set { LblIcon.Text = value; }
        }


        public Color IconColor
        {
            get { return LblIcon.TextColor; }
            set { LblIcon.TextColor = value; }
        }


        public string Status
        {
            get { return LblStatus.Text; }
            set { LblStatus.Text = value; }
        }


        public bool BackButtonVisible
        {
            get { return CmdBack.IsVisible; }
            set { CmdBack.IsVisible = value; }
        }


        public LineHeader()
        {
            // Creates the named child controls, which every property accessor below dereferences.
            InitializeComponent();
        }


        private void CmdBack_Clicked(object sender, EventArgs e)
        {
            // NavigateBack names no property, so a parent that subscribes to PropertyChanged can
            // treat this event as a back request.
            OnPropertyChanged("NavigateBack");
        }


        /// <summary>
        /// Casts the new value and hands it to the Title setter, so upper-casing also applies to
        /// bound values.
        /// </summary>
        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LineHeader)bindable).Title = (string)newValue;
        }


        static void IconTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LineHeader)bindable).IconText = (string)newValue;
        }


        static void IconColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LineHeader)bindable).IconColor = (Color)newValue;
        }


        static void StatusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LineHeader)bindable).Status = (string)newValue;
        }


        static void ProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LineHeader)bindable).Progress = (double)newValue;
        }


        /// <summary>
        /// Routes bound values to CmdBack.IsVisible through the BackButtonVisible setter.
        /// </summary>
        static void BackButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LineHeader)bindable).BackButtonVisible = (bool)newValue;
        }
    }
}
