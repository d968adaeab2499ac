// Stand-in for the Android head's own services that the app asks through DependencyService
// (IAppConfigHelper, the storage and Bluetooth permissions, ISQLiteDb), for the phone's network proxy
// and for its start of App. The default config and the proxy ("httpProxy") come from
// hostsettings.json beside the program; the permissions are answered with what the static
// properties below hold (granted unless a test says otherwise).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using BelriTro.Persistence;
using CynoTix.Services.AppConfig;
using CynoTix.Services.Permissions;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CynoTix.Host
{
    public static partial class HostPlatform
    {
        /// <summary>The answer of the storage permission (check and request).</summary>
        public static PermissionStatus StoragePermission { get; set; } = PermissionStatus.Granted;

        /// <summary>The answer of the Bluetooth permission (check and request).</summary>
        public static PermissionStatus BluetoothPermission { get; set; } = PermissionStatus.Granted;

        /// <summary>The host's settings file: the app's default config (apiUrl, signalRUrl, ...).</summary>
        public static string SettingsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "hostsettings.json");

        /// <summary>
        /// The phone's network: the standard HTTP proxy (HttpClient.DefaultProxy) set from the settings'
        /// "httpProxy" (the cloud stand-in, which answers http for the host repos.example); none without it.
        /// </summary>
        internal static void UseNetworkProxy()
        {
            string proxy = new AppConfigHelper().GetDefultAppConfig().GetValueOrDefault("httpProxy");
            HttpClient.DefaultProxy = string.IsNullOrEmpty(proxy) ? new WebProxy() : new HttpProxy(new Uri(proxy));
        }

        static void RegisterHeadServices()
        {
            DependencyService.Register<IAppConfigHelper, AppConfigHelper>();
            DependencyService.Register<IReadWriteStoragePermission, ReadWriteStoragePermission>();
            DependencyService.Register<IBluetoothPemission, BluetoothPermissionService>();
            DependencyService.Register<ISQLiteDb, SQLiteDb>();
        }
    }

    public partial class PhoneHost
    {
        /// <summary>Sets the phone's network proxy, creates CynoTix.App, shows its first page and sends Start.</summary>
        public void Start()
        {
            HostPlatform.UseNetworkProxy();
            Start(() => new CynoTix.App());
        }

        // The loading spinner of the Acr.UserDialogs stand-in, when it is up, and the ringtone while the player plays it.
        static string Overlay()
            => (Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.FormsUserDialogs dialogs && dialogs.IsLoading
                ? "-- loading " + dialogs.LoadingTitle + " --\n" : "")
            + (Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current.IsPlaying ? "-- ringtone playing --\n" : "");
    }

    sealed class AppConfigHelper : IAppConfigHelper
    {
        public Dictionary<string, string> GetDefultAppConfig()
        {
            var config = new Dictionary<string, string>();
            using (var doc = JsonDocument.Parse(File.ReadAllText(HostPlatform.SettingsPath)))
                foreach (var property in doc.RootElement.EnumerateObject())
                    config[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
            return config;
        }
    }

    /// <summary>
    /// The proxy for every address off loopback: plain http is answered by the cloud stand-in, which
    /// refuses https tunnels (CONNECT), so nothing leaves the machine.
    /// </summary>
    sealed class HttpProxy : IWebProxy
    {
        readonly Uri _proxy;

        public HttpProxy(Uri proxy) { _proxy = proxy; }

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination) => _proxy;

        public bool IsBypassed(Uri host) => host.IsLoopback;
    }

    sealed class ReadWriteStoragePermission : IReadWriteStoragePermission
    {
        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(HostPlatform.StoragePermission);
        public Task<PermissionStatus> RequestAsync() => Task.FromResult(HostPlatform.StoragePermission);
        public bool ShouldShowRationale() => false;
    }

    sealed class BluetoothPermissionService : IBluetoothPemission
    {
        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(HostPlatform.BluetoothPermission);
        public Task<PermissionStatus> RequestAsync() => Task.FromResult(HostPlatform.BluetoothPermission);
        public bool ShouldShowRationale() => false;
    }

    /// <summary>The app's SQLite files live in FileSystem.AppDataDirectory ($CYNOTIX_DATA).</summary>
    sealed class SQLiteDb : ISQLiteDb
    {
        public SQLiteAsyncConnection GetConnection(string dbName)
            => new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, dbName));
    }
}
