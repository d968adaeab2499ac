using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CynoTix.Services.Permissions
{
    /// <summary>
    /// Platform service (DependencyService) for the storage read/write permission.
    /// </summary>
    public interface IReadWriteStoragePermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
        bool ShouldShowRationale();
    }
}
