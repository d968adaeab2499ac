using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CynoTix.Services.Permissions
{
    /// <summary>
    /// Platform service (DependencyService) for the Bluetooth permission (the name is spelled as
    /// its callers write it).
    /// </summary>
    public interface IBluetoothPemission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
        bool ShouldShowRationale();
    }
}
