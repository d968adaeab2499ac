/*
 * Backs the welcome screen. Construction starts loading the "appname" config value into Title, and
 * CheckAndNavigateCommand raises the NavigateNext change signal only when the device reports
 * internet access; otherwise it shows an alert and stays on the screen.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Xamarin.Forms;
using BelriTro.ViewModels;
using Xamarin.Forms.Internals;
using rs = CynoTix.assets.resources.Languages;
using System;
using System.Net.Http;
using BelriTro.Services.Messaging;
using CynoTix.assets.resources;
using System.Net;

namespace CynoTix.ViewModels
{
    class WelcomeViewModel : BaseViewModel
    {
        public const string NavigateNext = nameof(NavigateNext);

        string _imageLogo;
        public string ImageLogo
        {
            get => _imageLogo;
            set => SetProperty(ref _imageLogo, value);
        }



        public WelcomeViewModel()
        {
            // Not awaited, so the constructor returns before the title is loaded and Title may
            // change afterwards.
            InitApp();
        }


        public ICommand CheckAndNavigateCommand
        {
            get
            {
                return new Command(() =>
                {

                    // Only NetworkAccess.Internet passes; limited or local-only access shows the
                    // alert.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.AlertAsync(rs.connection_error, rs.an_internet_connection_is_required_to_set_up_the_app);
                        return;
                    }

                    OnPropertyChanged(nameof(NavigateNext));
                    return;
                });
            }
        }




        private async Task InitApp()
        {

            // A null value keeps whatever title was already set.
            string title = await Globals.AppConfig.GetValue<string>("appname");
            if (title != null)
                this.Title = title;
        }


    }
}
