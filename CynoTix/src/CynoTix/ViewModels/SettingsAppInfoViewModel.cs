/*
 * Fills a SettingsAppInfo object for the app information page and offers commands that open a
 * directions link and an email link for the contact shown there. LoadSettings reads the app name
 * from Globals.AppConfig and combines it with the version and build from Xamarin.Essentials
 * VersionTracking and the formatted Globals.AppDate; the other entries are fixed text.
 */
using CynoTix.assets.resources;
using CynoTix.Models;
using System;
using BelriTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;
using BelriTro.Helpers;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;

namespace CynoTix.ViewModels
{
    public class SettingsAppInfoViewModel : BaseViewModel
    {
        public SettingsAppInfoViewModel()
        {

        }

        private SettingsAppInfo _settingsAppInfo;
        public SettingsAppInfo SettingsAppInfo
        {
            get { return _settingsAppInfo; }
            set => SetProperty(ref _settingsAppInfo, value);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // LoadSettings is not awaited, so OnAppearing returns before the info is set; the
            // notification at the end of LoadSettings refreshes the view.
            LoadSettings();
        }

        private async Task LoadSettings()
        {
            var appname = await Globals.AppConfig.GetValue<string>("appname");
            // The backing field is assigned directly, bypassing SetProperty, so the
            // OnPropertyChanged call below is what updates the binding. For app name N, version V
            // and build B, AppInfo1 reads "N versione V (B)"; AppInfo3 ends with the current
            // version.
            _settingsAppInfo = new SettingsAppInfo()
            {
                AppInfo1 = appname + " versione " + VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ")",
                AppInfo2 = "IT-MF-000030209 @UE, " + Globals.AppDate.ToString("yyyy-MM-dd"),
                AppInfo3 = "UDI: 1517306271-4974277611746716340AV" + VersionTracking.CurrentVersion,
                Company1 = "Sample Devices srl",
                Manual1 = "Consulta il manuale per l'uso",
                Certificate1 = "Direttiva (UE) 93/42/EEC",
                Certificate2 = "Medical device IIa",
                Certificate3 = "MINISTERO DELLA SALUTE ITALIANO",
                Certificate4 = "BD / RDM : 2163646 - CND : V030299",
                Company2 = "Startup innovativa",
                Company3 = "Via Esempio 1",
                Company4 = "00000 Città (XX) - Italy",
                Company5 = "Italia",
                Company6 = "Telefono: +39 000 000 0000",
                Company7 = "info@company.example",
                Company8 = "CEO: Mario Rossi",
                Company9 = "Partita IVA: IT00000000000",
                Company10 = ""
            };

            OnPropertyChanged("SettingsAppInfo");
        }

        public System.Windows.Input.ICommand NavigateProduttoreCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Both commands pass fixed values to ExternalAppLink, which opens the matching
                    // external link.
                    ExternalAppLink.OpenDirectionsLink("1, via Esempio&#x0a;Città (XX) - Italy");
                });

            }
        }
        public System.Windows.Input.ICommand EmailProduttoreCommand
        {
            get
            {
                return new Command(() =>
                {
                    ExternalAppLink.OpenEmailLink("info@company.example", "", "");
                });

            }
        }
    }
}
