/*
 * Shows ambient sensor readings as one frame per sensor, hides the loading dialog on appearing,
 * and passes appearing and disappearing on to the AmbientSensorsViewModel in BindingContext. A
 * "NavigateBack" property change pops the page.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;

namespace CynoTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AmbientSensorsPage : ContentPage
	{
        /// <summary>
        /// Keyed by sensor id, so repeated events update the same frame instead of adding another;
        /// entries are never removed.
        /// </summary>
        private Dictionary<string, SensorBlueFrame> _sensorsFrames = new Dictionary<string, SensorBlueFrame>();

        public AmbientSensorsPage()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            ((AmbientSensorsViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ((AmbientSensorsViewModel)BindingContext).OnDisappearing();
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
        }

        private void OnAmbientSensorChanged(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if e is not an AmbientSensorEvent.
            var ambientSensorEvent = (AmbientSensorEvent)e;
            // Frames are added in the order sensors first report, so events for ids "A", "B", "A"
            // yield two frames, A above B.
            if (!_sensorsFrames.ContainsKey(ambientSensorEvent.SensorId))
            {
                var sensorFrame = new SensorBlueFrame();
                stkSensorsContainer.Children.Add(sensorFrame);
                _sensorsFrames.Add(ambientSensorEvent.SensorId, sensorFrame);
            }

            _sensorsFrames[ambientSensorEvent.SensorId].UpdateSensorValues(ambientSensorEvent);
        }
    }
}
