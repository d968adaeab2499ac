/*
 * A nutrition chart page that hides the loading dialog and notifies its NutritionViewModel when
 * shown, then reacts to the view model's property changes. A "NavigateBack" change pops the page,
 * and a DataSource change schedules UpdateAnnotations on the UI thread. That method scales the
 * chart's secondary axis to the data and redraws a fixed set of icon labels at set hours of the
 * current day.
 */
using Acr.UserDialogs;

namespace CynoTix.Views
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Syncfusion.SfChart.XForms;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NutritionPage : ContentPage
    {
        /// <summary>
        /// Icon labels keyed by hour. Each entry is drawn at that hour of today on the chart's X
        /// axis.
        /// </summary>
        private Dictionary<int, AnnotationIcon> _annotationsIcons = new Dictionary<int, AnnotationIcon>
        {
            { 8, new AnnotationIcon { Hours = 8, Color = Color.FromHex("#FF7043"), Glyph = "\uf7f6", Size = 24 }},
            { 10, new AnnotationIcon { Hours = 10, Color = Color.FromHex("#9DD31D"), Glyph = "\uf5d1", Size = 20 }},
            { 12, new AnnotationIcon { Hours = 12, Color = Color.FromHex("#42A5F5"), Glyph = "\uf823", Size = 30 }},
            { 16, new AnnotationIcon { Hours = 16, Color = Color.FromHex("#9DD31D"), Glyph = "\uf5d1", Size = 20 }},
            { 19, new AnnotationIcon { Hours = 19, Color = Color.FromHex("#B39DDB"), Glyph = "\uf725", Size = 24 }}
        };
        public NutritionPage()
        {
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			UserDialogs.Instance.HideLoading();
            ((NutritionViewModel) BindingContext).OnAppearing();
		}

        private void UpdateAnnotations()
        {
            try
            {
                double maximum = 20;
                double y1 = 10;
                
                // Small data keeps the default 0–20 axis with icons at 10. For example, MaxValue
                // 50 gives maximum 55 and y1 55 − 5 = 50, so icons sit at the data peak with 10%
                // headroom above.
                if(((NutritionViewModel)BindingContext).DataSource.MaxValue > 10)
                {
                    maximum = ((NutritionViewModel) BindingContext).DataSource.MaxValue * 1.1;
                    y1 = maximum - (((NutritionViewModel) BindingContext).DataSource.MaxValue * 0.1);
                }

                var numericalAxis = Chart.SecondaryAxis as NumericalAxis;
                numericalAxis.Maximum = maximum;
                numericalAxis.Minimum = 0;

                // Clearing first keeps repeated DataSource changes from stacking duplicate icons.
                Chart.ChartAnnotations.Clear();
                foreach (var icon in _annotationsIcons.Values)
                {  
                    Chart.ChartAnnotations.Add(new ViewAnnotation
                    {
                        X1 = DateTime.Now.Date.AddHours(icon.Hours),
                        Y1 = y1,
                        View = new Label
                        {                                  
                            StyleClass = new List<string>{"ChartAnnotation"},                                  
                            Text = icon.Glyph,
                            TextColor = icon.Color,
                            FontSize = icon.Size
                        }                        
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as SecondaryAxis not being a NumericalAxis, is passed to the
                // shared handler instead of being thrown to the caller.
                Globals.ManageException(ex, "");
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals(nameof(NutritionViewModel.DataSource)))
            {
                // Axis and annotation changes touch UI objects, so they are queued onto the main
                // thread.
                Device.BeginInvokeOnMainThread(UpdateAnnotations);
            }
        }
    }
}
