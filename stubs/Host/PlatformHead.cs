// Stand-in for the Android head's own services that the app asks through DependencyService
// (IAppConfigHelper, the storage and Bluetooth permissions, ISQLiteDb) and for its start of App.
// The default config comes from hostsettings.json beside the program; the permissions are answered
// with what the static properties below hold (granted unless a test says otherwise).
using System;
using System.Collections.Generic;
using System.IO;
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
        /// <summary>Creates CynoTix.App, shows its first page and sends Start.</summary>
        public void Start() => Start(() => new CynoTix.App());

        // The loading spinner of the Acr.UserDialogs stand-in, when it is up.
        static string Overlay()
            => Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.FormsUserDialogs dialogs && dialogs.IsLoading
                ? "-- loading " + dialogs.LoadingTitle + " --\n" : "";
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
