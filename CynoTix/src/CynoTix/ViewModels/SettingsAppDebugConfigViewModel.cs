/*
 * Lets the user view and change the API and SignalR base URLs the app uses, or restore the
 * defaults. ReadConfigValues loads the values now in Globals together with the defaults that the
 * platform's IAppConfigHelper supplies. UpdateConfigValues and ResetConfigValues write to Globals
 * first and then persist the same pair under the keys "apiUrl" and "signalRUrl" through
 * Globals.AppConfig. The commands open a loading dialog that the async methods close after both
 * values are stored, followed by a three-second toast.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using CynoTix.assets.resources;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using BelriTro.ViewModels;
using ICommand = System.Windows.Input.ICommand;
using Command = Xamarin.Forms.Command;
using Command_T = Xamarin.Forms.Command<string>;
using Acr.UserDialogs;
using CynoTix.Services.AppConfig;
using IxreLio.Models;
using Xamarin.CommunityToolkit.Extensions;

namespace CynoTix.ViewModels
{
    public class SettingsAppDebugConfigViewModel : BaseViewModel
    {

        private string _apiUrl;
        public string ApiUrl
        {
            get { return _apiUrl; }
            set => SetProperty(ref _apiUrl, value);
        }

        private string _apiUrlDefault;
        public string ApiUrlDefault
        {
            get { return _apiUrlDefault; }
            set => SetProperty(ref _apiUrlDefault, value);
        }

        private string _signalRUrl;
        public string SignalRUrl
        {
            get { return _signalRUrl; }
            set => SetProperty(ref _signalRUrl, value);
        }

        private string _signalRUrlDefault;
        public string SignalRUrlDefault
        {
            get { return _signalRUrlDefault; }
            set => SetProperty(ref _signalRUrlDefault, value);
        }


        public override void OnAppearing()
        {
            ReadConfigValues();
        }

        public async Task ReadConfigValues()
        {
            ApiUrl = Globals.ApiUrl;
            SignalRUrl = Globals.SignalRUrl;

            // The defaults use the same keys as the stored values, and ResetConfigValues restores
            // exactly what is loaded here.
            var defConfig = DependencyService.Get<IAppConfigHelper>().GetDefultAppConfig();
            ApiUrlDefault = defConfig["apiUrl"];
            SignalRUrlDefault = defConfig["signalRUrl"];
        }

        public async Task UpdateConfigValues()
        {
            // Globals changes first, so readers of Globals.ApiUrl and Globals.SignalRUrl see the
            // new values before they are persisted.
            Globals.ApiUrl = ApiUrl;
            Globals.SignalRUrl = SignalRUrl;

            await Globals.AppConfig.SetValue("apiUrl", ApiUrl);
            await Globals.AppConfig.SetValue("signalRUrl", SignalRUrl);

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            await Application.Current.MainPage.DisplayToastAsync("Config aggiornata", 3000);
        }

        public async Task ResetConfigValues()
        {
            Globals.ApiUrl = ApiUrlDefault;
            Globals.SignalRUrl = SignalRUrlDefault;

            await Globals.AppConfig.SetValue("apiUrl", Globals.ApiUrl);
            await Globals.AppConfig.SetValue("signalRUrl", Globals.SignalRUrl);

            // The edited fields are set from Globals afterwards so the editors show the restored
            // defaults.
            ApiUrl = Globals.ApiUrl;
            SignalRUrl = Globals.SignalRUrl;


            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            await Application.Current.MainPage.DisplayToastAsync("Config resettata", 3000);
        }

        public ICommand ResetCommand
        {
            get
            {
                return new Command(() =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                    ResetConfigValues();
                });

            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(() =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                    UpdateConfigValues();
                });

            }
        }
    }
}
