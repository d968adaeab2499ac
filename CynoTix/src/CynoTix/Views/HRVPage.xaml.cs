/*
 * Shows an ECG chart driven by view-model property changes: "NavigateBack" pops the page, and
 * "BeatData" marks the current beat with a labelled rectangle.
 */
using CynoTix.ViewModels;
using Acr.UserDialogs;
using System.ComponentModel;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HRVPage : ContentPage
    {
        public HRVPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Dismisses the loading indicator once the page is visible.
            UserDialogs.Instance.HideLoading();
        }

        private void AddBeatAnnotation()
        {
            // The cast throws if BindingContext is not an HRVViewModel.
            BeatData beat = ((HRVViewModel)BindingContext).BeatData;
            // The box spans 15 axis units before to 5 after the beat index, so index 100 gives X
            // 85–105, with Y fixed at 15–25.
            this.ChartEcg.ChartAnnotations.Add(new RectangleAnnotation()
            {
                X1 = beat.Index - 15,
                X2 = beat.Index + 5,
                Y1 = 15d,
                Y2 = 25d,
                Text = "HR: " + beat.HR + "\r\nHRV: " + beat.HRV,
                CoordinateUnit = ChartCoordinateUnit.Axis,
                StrokeColor = Color.White
            });
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name is ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("BeatData"))
            {
                AddBeatAnnotation();
            }
        }
    }
}
