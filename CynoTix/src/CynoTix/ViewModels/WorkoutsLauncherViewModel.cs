/*
 * Holds a view model with no members beyond those of BaseViewModel.
 */
using Xamarin.Forms;
using BelriTro.Models;
using BelriTro.Services;
using BelriTro.ViewModels;

namespace CynoTix.ViewModels
{
    public class WorkoutsLauncherViewModel : BaseViewModel
    {
        public WorkoutsLauncherViewModel()
        {
        }
    }
}
