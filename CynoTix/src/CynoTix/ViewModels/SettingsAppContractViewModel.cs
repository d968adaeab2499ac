/*
 * Backs the settings screens for contract and app information. SettingsAppContractViewModel reads
 * the "contract" configuration object for a title line. It then lists one row per configured
 * service and one per measure configuration, skipping measure ids 10 and 11, and marks each row
 * enabled or not. SettingsAppDebugAppInfoViewModel parses the "appInfo" configuration string as
 * JSON into an Appsinfolog.
 */
using BelriTro.ViewModels;
using BelriTro.Models;
using CynoTix.Views;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;
using IxreLio.Models;
using CynoTix.assets.resources;
using BelriTro.Helpers;
using CynoTix.Services.AppConfig;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// One row of the contract list. Key and Name identify a service or measure, Version comes from
    /// the service's algorithm or from the app, and Enabled and EndDate tell whether it is active.
    /// </summary>
    public class SettingsContractInfo
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public bool Enabled { get; set; }
        public DateTime? EndDate { get; set; }
    }
    public class SettingsAppContractViewModel : BaseViewModel
    {
        private string _contractInfo;
        public string ContractInfo
        {
            get => this._contractInfo;
            set => this.SetProperty(ref this._contractInfo, value);
        }
        public ObservableCollection<SettingsContractInfo> ContractInfoItems { get; } = new ObservableCollection<SettingsContractInfo>();
        public override void OnAppearing()
        {
            base.OnAppearing();
            // The collection is cleared and rebuilt on every appearance.
            ContractInfoItems.Clear();
            // Not awaited. Rows are added as the configuration is read, after the clear above.
            LoadInfoItems();
        }
        private async Task LoadInfoItems()
        {
            var contract = await Globals.AppConfig.GetValue<JObject>("contract");
            if (contract != null)
            {
                ContractInfo = contract.Value<string>("name");
                // A missing or null endDate leaves the title as the bare contract name. Otherwise
                // the date is appended in dd/MM/yyyy form.
                string endDate = contract.Value<DateTime?>("endDate")?.ToString("dd/MM/yyyy");
                if (!string.IsNullOrEmpty(endDate))
                    ContractInfo += " [scad. " + endDate + "]";
            }
            string version = VersionTracking.CurrentVersion;
            foreach (var service in Globals.AppConfig.Services.Values)
            {
                // A service with no EndDate counts as enabled. One with an EndDate is enabled only
                // while that date is later than the local current time. Version comes from the
                // "version" field of the service's Algorithm JSON.
                ContractInfoItems.Add(new SettingsContractInfo
                {
                    Key = service.Id,
                    Name = service.Name1,
                    EndDate = service.EndDate,
                    Enabled = service.EndDate != null ? service.EndDate > DateTime.Now : true,
                    Version = service.Algorithm.Value<string>("version")
                });
            }
            foreach (var measure in MeasureConfig.MeasuresConfig.Values)
            {
                if (measure.Id != 10 && measure.Id != 11)
                {
                    // The name is looked up as the resource "measures_title_" plus Key. Without a
                    // translation the raw key is shown; otherwise it is "Misurazione " plus the
                    // lower-cased name. Enabled here means the key is present in
                    // AppConfig.Measures, whatever EndDate holds, and Version is the app version.
                    var nameKey = "measures_title_" + measure.Key;
                    var name = assets.resources.Languages.ResourceManager.GetString(nameKey);
                    ContractInfoItems.Add(new SettingsContractInfo
                    {
                        Key = measure.Key,
                        Name = string.IsNullOrEmpty(name) ? measure.Key : "Misurazione " + name.ToLower(),
                        EndDate = measure.EndDate,
                        Enabled = Globals.AppConfig.Measures.ContainsKey(measure.Key),
                        Version = version
                    });
                }
            }
        }
    }
    public class SettingsAppDebugAppInfoViewModel : BaseViewModel
    {
        private Appsinfolog _appInfo;
        public Appsinfolog AppInfo
        {
            get => this._appInfo;
            set => this.SetProperty(ref this._appInfo, value);
        }
        public override void OnAppearing()
        {
            ReadConfigValues();
        }
        /// <summary>
        /// Nothing is assigned when the value is null or empty, so AppInfo keeps its previous
        /// value. Malformed JSON throws from JObject.Parse inside this task, which OnAppearing does
        /// not await.
        /// </summary>
        public async Task ReadConfigValues()
        {
            var appInfoString = await Globals.AppConfig.GetValue<string>("appInfo");
            if (!string.IsNullOrEmpty(appInfoString))
                AppInfo = JObject.Parse(appInfoString).ToObject<Appsinfolog>();
        }
    }
}
