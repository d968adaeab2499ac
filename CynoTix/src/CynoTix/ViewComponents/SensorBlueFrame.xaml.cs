/*
 * Shows one ambient sensor reading: UpdateSensorValues writes the sensor id, temperature and
 * humidity into labels, then flashes the updated label for half a second.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using CynoTix.ViewModels;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorBlueFrame : Frame
    {
        public SensorBlueFrame()
        {
            InitializeComponent();
        }

        public void UpdateSensorValues(AmbientSensorEvent ambientEvent)
        {
            lblAddress.Text = ambientEvent.SensorId;
            // F1 keeps one decimal, so 23.46 shows as 23.5.
            lblTemperature.Text = ambientEvent.Temperature.ToString("F1");
            lblHumidity.Text = ambientEvent.Humidity.ToString("F1");

            // Not awaited, so this method returns before the flash ends.
            ShowUpdated();
        }

        async Task ShowUpdated()
        {
            lblUpdated.IsVisible = true;

            await Task.Delay(500);

            lblUpdated.IsVisible = false;
        }
    }
}
