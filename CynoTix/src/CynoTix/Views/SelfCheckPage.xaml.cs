/*
 * Drives a Xamarin.Forms page around a SelfCheckViewModel. The screen is held awake from
 * construction and on each appearance until the page disappears, and appearing hides any loading
 * dialog before handing control to the view model. Property-change names act as commands, either
 * leaving the page after stopping the measurement or flipping the camera, and measure logs are
 * forwarded to an embedded frame.
 */
using CynoTix.Models;
using CynoTix.Services;
using CynoTix.ViewModels;
using BelriTro.Helpers;
using BelriTro.Models;
using Laerdal.Dfu;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Acr.UserDialogs.UserDialogs;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelfCheckPage : ContentPage
    {
        public SelfCheckPage()
        {
            InitializeComponent();
            // Stays on while the page is shown.
            DeviceDisplay.KeepScreenOn = true;
        }




        protected override void OnAppearing()
        {
            base.OnAppearing();
            DeviceDisplay.KeepScreenOn = true;
            // Clears any loading dialog before the view model starts its appearing work.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            (BindingContext as SelfCheckViewModel).OnAppearingAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DeviceDisplay.KeepScreenOn = false;
        }

        #region "Video Call"


        /// <summary>
        /// Passes the log straight to the video-call frame, and the page keeps nothing of it.
        /// </summary>
        internal void UpdateMeasure(MeasuresLog measuresLog)
        {
            frmVideoCallMeasure.UpdateMeasure(measuresLog);
        }
        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = BindingContext as SelfCheckViewModel;
            // The property name serves as a command key, and names other than the two below are
            // ignored.
            switch (e.PropertyName)
            {
                case "NavigateBack":
                    // Stop the measurement before popping, so nothing keeps running after the page
                    // is gone; screen wake-lock is also released whenever the page disappears.
                    await vm.StopMeasure();
                    DeviceDisplay.KeepScreenOn = false;
                    await this.Navigation.PopAsync();
                    break;
                case "ToggleFrontCamera":
                    // Flips the camera between Front and Back, and any option other than Front
                    // becomes Front.
                    this.cameraView.CameraOptions = (cameraView.CameraOptions== Xamarin.CommunityToolkit.UI.Views.CameraOptions.Front) ? Xamarin.CommunityToolkit.UI.Views.CameraOptions.Back: Xamarin.CommunityToolkit.UI.Views.CameraOptions.Front;
                    break;
            }
        }
        #endregion
    }
}
