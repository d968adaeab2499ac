using CynoTix.Services.Analytics;
using CynoTix.Services.Insights;
using CynoTix.Services.Managers.BLE.Ellisys;
using CynoTix.Services.Managers.BLE.eNew;
using Xamarin.Forms;
using BelriTro.Models;
using BelriTro.Services;
using BelriTro.Services.AzureDatabase;
using BelriTro.ViewModels;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// An empty view model, so the launcher page binds nothing from it.
    /// </summary>
    public class WorkoutsLauncherViewModel : BaseViewModel
    {
        public WorkoutsLauncherViewModel()
        {
        }
    }
}
