// Stand-in for Xamarin.Essentials DeviceInfo, DeviceDisplay and VersionTracking (the served 1.8.1
// throws here): plain values of this machine, which emulates an Android phone. The host may set them.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name) { _name = name; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name == null ? 0 : _name.GetHashCode();
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom
    {
        readonly string _name;

        DeviceIdiom(string name) { _name = name; }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => _name ?? string.Empty;
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;
        public static Version Version { get; set; } = new Version(13, 0);
        public static string VersionString { get; set; } = "13";
        public static string Manufacturer { get; set; } = "Linux";
        public static string Model { get; set; } = RuntimeInformation.OSDescription;
        public static string Name { get; set; } = Environment.MachineName;
        public static DeviceType DeviceType { get; set; } = DeviceType.Virtual;
        public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;
    }

    /// <summary>
    /// Only width and density exist here. The Xamarin.Essentials DisplayInfo also carries height,
    /// orientation and rotation.
    /// </summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        public double Width { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }

        // A 1080 px wide phone screen at density 3 (360 device-independent units).
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 3);
    }

    /// <summary>
    /// CurrentVersion and CurrentBuild can be set here, unlike in Xamarin.Essentials, where both
    /// are read-only.
    /// </summary>
    public static class VersionTracking
    {
        static string _currentVersion;

        // The version of the loaded CynoTix assembly (major.minor.build), else 1.0.0.
        public static string CurrentVersion
        {
            get
            {
                if (_currentVersion == null)
                {
                    var app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "CynoTix");
                    _currentVersion = app != null ? app.GetName().Version.ToString(3) : "1.0.0";
                }
                return _currentVersion;
            }
            set { _currentVersion = value; }
        }

        public static string CurrentBuild { get; set; } = "1";
    }
}
