/*
 * Shows a loading page whose icon pulses while the page is visible. OnAppearing sets the flag and
 * starts a scale loop, and OnDisappearing clears it so the loop stops after its current pulse.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        /// <summary>
        /// The loop checks this before each pulse and runs until it is false.
        /// </summary>
        private bool _preloading = true;
        public LoadingPage()
        {
            InitializeComponent();
        }

        private async Task StartAnimation()
        {
            LblLoaderText.Text = Globals.AppConfig.GetDefaultConfigValue<string>("loadingText");
            LblLoaderIcon.Text = Globals.AppConfig.GetDefaultConfigValue<string>("loadingIcon");


            while (_preloading)
            {
                // Each pass scales the icon up by 0.3 over 400 ms and back down by 0.3 over 600
                // ms, so each pulse ends at the scale it began with.
                await LblLoaderIcon.RelScaleTo(0.3, 400, Easing.SinIn);
                await LblLoaderIcon.RelScaleTo(-0.3, 600, Easing.SinInOut);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _preloading = true;
            // This is not awaited, so OnAppearing returns while the loop keeps running.
            StartAnimation();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _preloading = false;

        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            
        }
    }
}
