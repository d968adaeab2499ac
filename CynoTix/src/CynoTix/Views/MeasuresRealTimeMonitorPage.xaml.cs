/*
 * Displays the real-time monitor for one measure: the page builds its view model from the measure
 * id and heart-rate flag, and clears the loading dialog once shown.
 */
using CynoTix.ViewModels;
using Acr.UserDialogs;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MeasuresRealTimeMonitorPage : ContentPage
	{
		public MeasuresRealTimeMonitorPage (byte measureId, bool hasHRRealTime)
		{
			InitializeComponent ();
			// The view model becomes the binding source for the page's XAML bindings.
			this.BindingContext = new MeasuresRealTimeMonitorViewModel(measureId, hasHRRealTime);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Hides any loading dialog still open once the page is on screen.
            UserDialogs.Instance.HideLoading();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("NavigateBack"))
			{
                Navigation.PopAsync();
			}
		}
    }
}
