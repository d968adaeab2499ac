/*
 * Loads and holds the app's configuration. Values are read from named Config rows, fall back to a
 * platform-supplied default dictionary, and are cast to the requested type. DownloadContract
 * fetches a JSON object from the server and hands it to ParseContractConfig. That method stores
 * each top-level property as a row, downloads the logo file it names, and calls InitConfig again
 * if any stored value changed. InitConfig rebuilds Services, ActionBar and Measures from the
 * "services", "actionBar" and "measures" arrays, skipping expired entries. The static first-time
 * flag is shared by every instance and is cleared by ResetConfig.
 */
using CynoTix.assets.resources;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CynoTix.Services.AppConfig
{
    public class AppConfig
    {
        #region Class variables
        /// <summary>
        /// The defaults are fetched from the platform helper when the instance is constructed. They
        /// are used only when no Config row exists for a name.
        /// </summary>
        private Dictionary<string, string> _defaultConfig = DependencyService.Get<IAppConfigHelper>().GetDefultAppConfig();
        /// <summary>
        /// Set after any parse. It lets DownloadContract with firstTimeCheck skip the network
        /// request until ResetConfig clears it.
        /// </summary>
        private static bool _firstTimeChecked = false;
        #endregion



        /// <summary>
        /// Raised with a null sender. It fires after a new logo file is downloaded and again after
        /// a changed config is reloaded, so one parse can raise it twice.
        /// </summary>
        public event EventHandler AppConfigUpdated;

        /// <summary>
        /// The three dictionaries stay null until InitConfig runs. Each is keyed by the entry's Id.
        /// </summary>
        public Dictionary<string, AppsServices> Services;
        public Dictionary<string, AppsServices> ActionBar;
        public Dictionary<string, MeasureConfig> Measures;
        #region Methods
        /// <summary>
        /// True only when the key is present and the entry's Enabled is true, meaning it has no
        /// EndDate or its EndDate is still in the future.
        /// </summary>
        public bool IsServiceEnabled(string key)
        {
            return Services.ContainsKey(key) && Globals.AppConfig.Services[key].Enabled;
        }

        public async Task InitConfig()
        {
            // The dictionaries are replaced before any read. If an exception occurs partway, they
            // keep only the entries added so far, and the exception goes to ManageException
            // instead of being rethrown.
            Services = new Dictionary<string, AppsServices>();
            ActionBar = new Dictionary<string, AppsServices>();
            Measures = new Dictionary<string, MeasureConfig>();

            try
            {
                
                // Comes back null when there is neither a stored row nor a default for the name,
                // and then the section is skipped.
                JArray services = await GetValue<JArray>("services");
                if (services != null)
                {
                    foreach (var serv in services)
                    {
                        AppsServices service = serv.ToObject<AppsServices>();
                        // Entries without an EndDate are always kept. An EndDate earlier than the
                        // local current time drops the entry.
                        if (service.EndDate.HasValue && service.EndDate < DateTime.Now)
                        {
                            // service expired
                            continue;
                        }
                        // Dictionary.Add throws on a duplicate Id, which ends the whole load at
                        // this entry.
                        Services.Add(service.Id, service);
                    }
                }

                JArray actionBar = await GetValue<JArray>("actionBar");
                if (actionBar != null)
                {
                    foreach (var ab in actionBar)
                    {
                        AppsServices actionbar = ab.ToObject<AppsServices>();
                        if (actionbar.EndDate.HasValue && actionbar.EndDate < DateTime.Now)
                        {
                            // service expired
                            continue;
                        }
                        ActionBar.Add(actionbar.Id, actionbar);
                    }
                }

                JArray measures = await GetValue<JArray>("measures");
                if (measures != null)
                {
                    foreach (JObject measure in measures)
                    {
                        // Measures are read from the raw JObject and matched against the built-in
                        // catalog, not deserialized into new objects.
                        string measureKey = measure.Value<string>("Id");
                        DateTime? endDate = measure.ContainsKey("EndDate") ? measure.Value<DateTime?>("EndDate") : null;

                        if (endDate.HasValue && endDate < DateTime.Now)
                        {
                            // measure expired
                            continue;
                        }

                        // Only keys present in MeasureConfig.MeasuresConfig become measures. An
                        // entry with no "Id" gives a null key, and ContainsKey then throws, which
                        // ends the load.
                        if (!MeasureConfig.MeasuresConfig.ContainsKey(measureKey))
                        {
                            // not supported measure
                            continue;
                        }

                        // Name1 is used when present, not null and not empty. Otherwise the
                        // localized resource "measures_title_" plus the key is used, for example
                        // "measures_title_heartrate". The shared static entry is written, so
                        // Measures holds the same object as the catalog, and these values persist
                        // into later reloads.
                        MeasureConfig.MeasuresConfig[measureKey].Name = measure.ContainsKey("Name1") && measure["Name1"].Type != JTokenType.Null && !string.IsNullOrEmpty(measure.Value<string>("Name1")) ? measure.Value<string>("Name1") : Languages.ResourceManager.GetString("measures_title_" + measureKey);
                        MeasureConfig.MeasuresConfig[measureKey].EndDate = endDate;
                        Measures.Add(measureKey, MeasureConfig.MeasuresConfig[measureKey]);
                    }
                }
                // BLE is initialized only after the services are loaded and only when a "device"
                // service survived the expiry filter.
                if (Services.ContainsKey("device"))
                {
                    Globals.Ble.InitBle();
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }

        public T GetDefaultConfigValue<T>(string name)
        {
            // A missing name yields null, which CastValue turns into default(T).
            string value = _defaultConfig.ContainsKey(name) ? _defaultConfig[name] : null;

            return CastValue<T>(value);
        }

        public async Task<T> GetValue<T>(string name)
        {
            // A stored row always takes precedence over the default with the same name.
            Config c = await Config.FindByName(name);

            if (c == null)
            {
                return GetDefaultConfigValue<T>(name);
            }

            return CastValue<T>(c.Value);
        }

        private T CastValue<T>(string value)
        {
            // Null input or any T not listed below returns default(T). For example, "42" as int
            // gives 42, but "42" as long gives 0. Text that does not parse makes the Parse call
            // throw to the caller.
            T valueCasted = default;
            if (value == null)
            {
                return valueCasted;
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)value;
            }
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)bool.Parse(value);
            }
            if (typeof(T) == typeof(int))
            {
                return (T)(object)int.Parse(value);
            }
            if (typeof(T) == typeof(byte))
            {
                return (T)(object)byte.Parse(value);
            }
            if (typeof(T) == typeof(JObject))
            {
                return (T)(object)JObject.Parse(value);
            }
            if (typeof(T) == typeof(JArray))
            {
                return (T)(object)JArray.Parse(value);
            }
            if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)DateTime.Parse(value);
            }
            if (typeof(T) == typeof(Guid))
            {
                return (T)(object)Guid.Parse(value);
            }

            return valueCasted;
        }


        public async Task SetValue(string name, string value)
        {
            // Works as an upsert: a new row is created when the name is absent, otherwise the
            // existing row's value is overwritten.
            Config obj = await Config.FindByName(name);
            if (obj == null)
            {
                obj = new Config
                {
                    Name = name,
                    Value = value
                };

                await obj.Create();
            }
            else
            {
                obj.Value = value;
                await obj.Update();
            }
        }

        /// <summary>
        /// Verifica se la versione sul server è più aggiornata della versione corrente
        /// </summary>
        public static async Task<bool> CheckVersion()
        {
            try
            {
                // The platform name is sent in lower case, for example "android". An empty answer
                // counts as no newer version.
                string appVersion = await CloudController.CloudRequest<string>(Globals.ApiUrl + "Documentsdetailslog/SWVersion?platform=" + DeviceInfo.Platform.ToString().ToLower(), HttpMethod.Get);
                if (string.IsNullOrEmpty(appVersion))
                {
                    return false;
                }

                Version v = Version.Parse(appVersion);
                // Android compares against CurrentVersion and other platforms against
                // CurrentBuild. Version compares each part numerically, so a server "1.2.10"
                // against a local "1.2.9" returns true.
                Version c = Version.Parse(DeviceInfo.Platform == DevicePlatform.Android ? VersionTracking.CurrentVersion : VersionTracking.CurrentBuild);

                return v.CompareTo(c) > 0;
            }
            catch (Exception)
            {
                // A network failure or an unparseable version string, such as one with a suffix,
                // also yields false.
                return false;
            }
        }

        public async Task ResetConfig()
        {
            // After the reset, the next first-time check downloads again, and only defaults remain
            // until a new config is parsed.
            _firstTimeChecked = false;
            await Globals.Db.Truncate("Config");
        }

        public async Task<bool> DownloadContract(string subjectsLogId, bool firstTimeCheck = false)
        {
            try
            {
                // With firstTimeCheck set and a config already parsed, this returns success
                // without a request.
                if (firstTimeCheck && _firstTimeChecked)
                {
                    return true;
                }

                string config = await CloudController.CloudRequest<string>(Globals.ApiUrl + "AppconfigLog/Appconfig?subjectsLogId=" + subjectsLogId, HttpMethod.Get);

                // An empty response returns false and leaves the stored config untouched.
                if (string.IsNullOrEmpty(config))
                {
                    return false;
                }

                await ParseContractConfig(config);

                return true;
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                return false;
            }
        }

        public async Task ParseContractConfig(string configText)
        {
            bool changed = false;
            if (!string.IsNullOrEmpty(configText))
            {
                var configValues = JObject.Parse(configText);

                foreach (var config in configValues)
                {
                    // String values are stored as raw text; any other token is stored as compact
                    // JSON. For example, {"applogo":"a.png","services":[...]} stores "a.png" and
                    // the array text.
                    string configJson = config.Value.Type == JTokenType.String ? (string)config.Value : config.Value.ToString(Formatting.None);
                    bool configChnaged = await Config.CreateOrUpdate(config.Key, configJson);
                    // The await comes before the OR, so every key is written even after a change
                    // has already been seen.
                    changed = changed || configChnaged;
                }
            }
            // Set even when configText was empty.
            _firstTimeChecked = true;

            // scarica l'asset
            string applogo = await Globals.AppConfig.GetValue<string>("applogo");
            if (applogo != null)
            {
                string fileurl = Globals.ReposUrl + "applogo/" + applogo;
                string logoDirectory = DirectoryHelper.CreatePrivateDirectory("applogo");
                string localfile = logoDirectory + "/" + applogo;
                // The file is downloaded only when its resolved path stays inside the logo
                // directory and it does not already exist locally. A logo name resolving outside
                // the directory is not fetched.
                if (IsInsideDirectory(logoDirectory, localfile) && !File.Exists(localfile))
                {
                    await CloudController.DownloadFileAsync(fileurl, localfile);
                    AppConfigUpdated?.Invoke(null, new EventArgs());
                }
            }

            // InitConfig reruns only when at least one stored value was created or changed.
            if (changed)
            {
                // config initialization
                await InitConfig();
                AppConfigUpdated?.Invoke(null, new EventArgs());
            }
        }

        private static bool IsInsideDirectory(string directory, string path)
        {
            // Trailing separators are trimmed and exactly one is appended. This way "/x/applogo"
            // does not match "/x/applogo2/f". The comparison is ordinal, so it is case-sensitive.
            string baseFull = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.Ordinal);
        }

        #endregion
    }

    #region AppConfig Models

    /// <summary>
    /// A static catalog of supported measures keyed by their string key. InitConfig overwrites the
    /// Name and EndDate of each enabled entry in place.
    /// </summary>
    public class MeasureConfig
    {
        public static Dictionary<string, MeasureConfig> MeasuresConfig = new Dictionary<string, MeasureConfig>()
        {
            {
                "heartrate", new MeasureConfig { 
                    Key = "heartrate",
                    Id = 4, 
                    Icon = "\uF21E", 
                    Unit = "bpm", 
                    Prefix = "HR"
                }
            },
            {
                "systolicpressure", new MeasureConfig {
                    Key = "systolicpressure",
                    Id = 10, 
                    Icon = "\uF627", 
                    Unit = "mmHg", 
                    Prefix = "SBP",
                    Name = "Pressione sistolica"
                }
            },
            {
                "diastolicpressure", new MeasureConfig {
                    Key = "diastolicpressure",
                    Id = 11,
                    Icon = "\uF625", 
                    Unit = "mmHg", 
                    Prefix = "DBP", 
                    Name = "Pressione diastolica"
                }
            },
            {
                "bloodpressure", new MeasureConfig { 
                    Key = "bloodpressure",
                    Id = 5, 
                    Icon = "\uF3FD", 
                    Unit = "mmHg", 
                    Prefix = "BP"
                }
            },
            {
                "temperature", new MeasureConfig { 
                    Key = "temperature",
                    Id = 12, 
                    Icon = "\uF491", 
                    Unit = "°C", 
                    Prefix = "Temp"
                }
            },
            {
                "saturation", new MeasureConfig { 
                    Key = "saturation",
                    Id = 17, 
                    Icon = "\uF604", 
                    Unit = "%", 
                    Prefix = "Sat"
                }
            },
            {
                "calories", new MeasureConfig { 
                    Key = "calories",
                    Id = 2, 
                    Icon = "\uF7E4", 
                    Unit = "kCal", 
                    Prefix = "Cal"
                }
            },    
            {
                "glycemia", new MeasureConfig {
                    Key = "glycemia",
                    Id = 55,
                    Icon = "\uF564",
                    Unit = "mg/dL",
                    Prefix = "Glyc"
                }
            },
            {
                "hydration", new MeasureConfig {
                    Key = "hydration",
                    Id = 52,
                    Icon = "\uF75C",
                    Unit = "g/m2h",
                    Prefix = "Hydr"
                }
            },
            {
                "sleep", new MeasureConfig {
                    Key = "sleep",
                    Id = 54,
                    Icon = "\uF236",
                    Unit = "",
                    Prefix = "Sleep"
                }

            },
            {
                "apnee", new MeasureConfig {
                    Key = "apnee",
                    Id = 60,
                    Icon = "\uF28B",
                    Unit = "eventi",
                    Prefix = "Apnee"
                }

            },
            {
                "steps", new MeasureConfig {
                    Key = "steps",
                    Id = 1,
                    Icon = "\uF54B",
                    Unit = "mov",
                    Prefix = "Steps"
                }
            },
            {
                "distance", new MeasureConfig {
                    Key = "distance",
                    Id = 3,
                    Icon = "\uF4D7",
                    Unit = "km",
                    Prefix = "Dist"
                }
            },
            {
                "hrv", new MeasureConfig {
                    Key = "hrv",
                    Id = 62,
                    Icon = "\uF611",
                    Unit = "ms",
                    Prefix = "HRV"
                }
            }
        };

        public string Key { get; set; }
        /// <summary>
        /// This numeric Id is the one matched by ById and by the measure ids checked in
        /// BleBackgroundTasks.
        /// </summary>
        public byte Id { get; set; }
        public string Icon { get; set; }
        public string Unit { get; set; }
        public string Prefix { get; set; }
        public string Name { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// First throws InvalidOperationException when no catalog entry has the given id.
        /// </summary>
        public static MeasureConfig ById(byte measureId)
        {
            return MeasuresConfig.Values.First(mc => mc.Id == measureId);
        }

    }

    /// <summary>
    /// Deserialized from the "services" and "actionBar" arrays. Icon, Action and Object are read
    /// from the Config object and require it to be non-null; a missing key gives null.
    /// </summary>
    public class AppsServices
    {
        public string Id { get; set; }
        public string Name1 { get; set; }
        public JObject Algorithm { get; set; }
        public JObject Config { get; set; }
        public DateTime? EndDate { get; set; }

        #region attributes
        public string Icon
        {
            get
            {
                return Config.Value<string>("Icon");
            }
        }
        public string Action
        {
            get
            {
                return Config.Value<string>("Action");
            }
        }
        public string Object
        {
            get
            {
                return Config.Value<string>("Object");
            }
        }
        public bool Enabled
        {
            get
            {
                // Evaluated against the current time on every read, so an entry loaded before its
                // end date later reports disabled.
                if (EndDate.HasValue)
                {
                    return EndDate.Value > DateTime.Now;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion
    }
    #endregion
}
