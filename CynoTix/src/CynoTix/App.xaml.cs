/*
 * Application entry point that creates the shared services on Globals and then chooses the first
 * page. The constructor shows a loading page. OnStart connects the database, requests location and
 * storage permissions and calls InitData, which loads configuration and sends the logged user
 * through login, privacy, profile and device setup. ResetApp clears remote and local state, then
 * runs InitData again to pick a fresh page.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Plugin.LocalNotification;
using Plugin.FirebasePushNotification;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxreLio.Models;

using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using CynoTix.Services.Database;
using BelriTro.Services.Logger;
using BelriTro.Services.Messaging;
using CynoTix.Services.AppConfig;
using CynoTix.Views;
using CynoTix.Models;
using CynoTix.ViewModels;

using Syncfusion.Licensing;

using CynoTix.assets.resources;
using Plugin.Media.Abstractions;

namespace CynoTix
{
    public partial class App : Application
    {
        public App()
        {
            // These Globals services are created before anything else in this class, so OnStart,
            // InitData and ResetApp find them already set.
            Globals.AppConfig = new AppConfig();
            Globals.Db = new DbCynoTix();
            Globals.Ble = new BleController(); 
            Globals.Logger = new ExternalLogger();
            Globals.SignalR = new SignalRService();
        
            InitializeComponent();

            // Each refreshed push token goes to Appsinfolog.Update with a null second argument;
            // ResetApp calls the same method with a null token and the current UTC time.
            CrossFirebasePushNotification.Current.OnTokenRefresh += OnPushNotificationTokenRefresh;

            // This placeholder stays until OnStart replaces it with the page InitData returns.
            MainPage = new LoadingPage();
        }

        private void OnPushNotificationTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            Appsinfolog.Update(e.Token, null);
        }

        public async Task ResetApp()
        {
            try
            {
                // The indicator is hidden in finally, so it also goes away when a reset step
                // throws. The exception then goes to Globals.ManageException and the current page
                // stays.
                UserDialogs.Instance.ShowLoading();

                // skipDevice is the flag InitData reads before it decides whether to open device
                // search.
                await Globals.AppConfig.SetValue("skipDevice", "false");
                await Appsinfolog.Update(null, DateTime.UtcNow);
                await DevicesLog.ResetRemote();
                await Globals.Db.Reset();
                await Globals.Ble.Reset();
                await Globals.AppConfig.ResetConfig();

                Subjectslog.ResetLoggedUser();

                // With remote, database, Bluetooth, configuration and logged-user state reset,
                // InitData chooses the start page again.
                MainPage = await InitData();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void ResetMeasureData()
        {
            await Globals.Ble.ResetMeasuresTables();
        }

        /// <summary>
        /// Loads configuration into Globals, then returns the first page from checks made in a
        /// fixed order. With no logged user it returns the login page, and an anonymous user goes
        /// to the main page. Otherwise privacy, profile completeness, the device service,
        /// registered devices and skipDevice are checked in turn. Device search is reached only
        /// when all of them pass, no device is registered and skipDevice is false.
        /// </summary>
        public async Task<Page> InitData()
        {
            // READ CONFIG
            await Globals.AppConfig.InitConfig();

            // REGISTER LOGGER
            if (Globals.AppConfig.IsServiceEnabled("debug"))
                Globals.Logger.Activate(true);

            // APP LANGUAGE
            string currentLang = await Globals.AppConfig.GetValue<string>("appLanguage");
            // With no stored language, the device UI culture's two-letter code, such as "it", is
            // used and saved, so later starts reuse it.
            if (string.IsNullOrEmpty(currentLang))
            {
                currentLang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                await Globals.AppConfig.SetValue("appLanguage", currentLang);
            }
            Globals.AppSettings = new SettingsAppSettings();
            Globals.AppSettings.SetLanguage(currentLang);
            
            // API URL
            Globals.ApiUrl = await Globals.AppConfig.GetValue<string>("apiUrl");

            // SIGNALR URL
            Globals.SignalRUrl = await Globals.AppConfig.GetValue<string>("signalRUrl");

            // PLACES API AND REPOSITORY URLS
            Globals.PlacesApiUrl = await Globals.AppConfig.GetValue<string>("placesApiUrl") ?? Globals.PlacesApiUrl;
            // When a setting is missing, the ?? keeps the value Globals already holds.
            Globals.ReposUrl = await Globals.AppConfig.GetValue<string>("reposUrl") ?? Globals.ReposUrl;

            // FIND LOGGED USER
            Subjectslog userLog = await Subjectslog.FindLoggedUser();

            // MANAGE USER LOGIN
            if (userLog == null)
            {
                return new UserLoginPage();
            }

            // SIGNALR INIT
            Globals.SignalR.Init(userLog);

            // MANAGE ANONYMOUS USER lOGIN
            if (userLog.IsAnonymous)
            {
                // SignalR has already started for every logged user, anonymous ones included.
                // Anonymous users skip the privacy and profile checks.
                return new NavigationPage(new MainPage("startup"));
            }

            // MANAGE PRIVACY
            if (!userLog.IsPrivacyValid())
            {
                return new UserPrivacyPage(userLog, "wizard");
            }

            // CHECK IF USER PROFILE IS COMPLETE
            if (userLog.IsIncomplete())
            {
                return new UserConfigPage(userLog, UserConfigContext.Wizard);
            }

            // DEVICE INIT
            if (!Globals.AppConfig.Services.ContainsKey("device"))
                return new NavigationPage(new MainPage("startup"));

            // MANAGE REGITERED DEVICES
            if (Globals.Ble.DevicesLogMap.Count > 0)
            {
                // Users with at least one registered device go straight to the main page, as do
                // those without the device service.
                return new NavigationPage(new MainPage("startup"));
            }

            // A stored true lets the user skip device search.
            bool skipDevice = await Globals.AppConfig.GetValue<bool>("skipDevice");
            if (skipDevice)
            {
                return new NavigationPage(new MainPage("startup"));
            }

            return new DevicesSearchPage("wizard");
        }

        protected override async void OnStart()
        {
            try
            {
                // The license is registered before InitData builds the first real page.
                SyncfusionLicenseProvider.RegisterLicense(Globals.SYNCFUSION_LICENSE);

                // The database connection opens before the permission requests and before InitData
                // runs.
                await Globals.Db.Connect();

                await Globals.CheckAndRequestLocationPermission();
                await Globals.CheckAndRequestStoragePermission();

                MainPage = await InitData();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                // A startup failure is logged and then shown to the user with the exception
                // message appended; the loading page stays in place.
                await UserDialogs.Instance.AlertAsync($"{Languages.an_error_occurred_while_starting_the_application_}({ex.Message})");
            }
        }

        protected override void OnSleep()
        {
            // Local notifications are cleared each time the app goes to the background.
            LocalNotificationCenter.Current.ClearAll();
        }

        protected override async void OnResume()
        {
            // Devices are synced each time the app returns to the foreground, and the call is not
            // awaited.
            Globals.Ble.SyncDevices();
        }
    }
}
