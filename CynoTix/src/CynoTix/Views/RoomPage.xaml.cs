using System;
using System.ComponentModel;
using CynoTix.assets.resources;
using CynoTix.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomPage : ContentPage
    {
        RoomViewModel viewModel;

        /// <summary>
        /// Builds a fresh view model when none is supplied, then runs the same setup as the other
        /// constructor.
        /// </summary>
        public RoomPage() : this(new RoomViewModel())
        {
        }

        public RoomPage(RoomViewModel viewModel) 
        {
            InitializeComponent();

            // Keeps content clear of the iOS notch and home indicator areas.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            
            BindingContext = this.viewModel = viewModel;
            
           viewModel.Init();
           // Subscribing after Init means changes raised during Init never reach the handler.
           viewModel.PropertyChanged += OnPropertyChanged;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }

        protected override void OnDisappearing()
        {
            var it = BindingContext as RoomViewModel;
            // Leaving the page always ends the session, passing false as the command parameter.
            it.EndSessionCommand.Execute(false);
           
            base.OnDisappearing();
        }

        /// <summary>
        /// Turns view model property notifications into navigation; it is async void because it is
        /// an event handler.
        /// </summary>
        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(RoomViewModel.PermissionDenied):
                    // Awaiting the alert makes the page pop only after the user dismisses it.
                    await UserDialogs.Instance.AlertAsync(Languages.in_order_to_use_the_following_functionality_you_must_authorize_the_required_permissions);
                    await Navigation.PopAsync();
                    break;

                case nameof(RoomViewModel.EndSession) :
                // Matched as a plain string, so the view model must raise exactly this name.
                case "NavigateBack":
                    await Navigation.PopAsync();
                    break;

            }
        }
    }
}
