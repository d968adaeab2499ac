/*
 * Downloads the poll sections the first time the page appears and keeps them for later
 * appearances. In both cases it hides the loading dialog, which this view model never shows
 * itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CynoTix.Models.IxreLio;
using BelriTro.Models;
using BelriTro.ViewModels;
using PSL = CynoTix.Models.IxreLio.PollSectionsLog;
using Acr.UserDialogs;
using CynoTix.Helpers;
using CynoTix.Models;

namespace CynoTix.ViewModels
{
    public class PollViewModel : BaseViewModel
    {
        private List<PSL> _pollSections;
        public List<PSL> PollSections
        {
            get
            {
                return this._pollSections;
            }
            set
            {
                base.SetProperty(ref _pollSections, value, "PollSections");
            }
        }
        public override void OnAppearing()
        {
            base.OnAppearing();
            // Null means not loaded yet. Once a list is set, even an empty one, later appearances
            // skip the download and only hide the dialog. If GetRemote returns null, the next
            // appearance tries again.
            if (PollSections == null)
            {
                // Not awaited, so the dialog stays up until the download finishes.
                LoadPollSections();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        private async Task LoadPollSections()
        {
            PollSections = await PSL.GetRemote();
            UserDialogs.Instance.HideLoading();
        }
    }
}
