// Stand-in for Xamarin.Essentials Connectivity (the served 1.8.1 throws here): this machine reports
// internet access; the host may set another value.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}
