/*
 * Gives the prescriptions page an empty list each time it appears and hides the loading dialog. No
 * prescriptions are fetched in this code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CynoTix.Models;
using CynoTix.Models.IxreLio;
using Acr.UserDialogs;
using CynoTix.Helpers;
using BelriTro.ViewModels;
using CynoTix.Views;

namespace CynoTix.ViewModels
{
    public class PrescriptionsViewModel : BaseViewModel
    {
        private List<Prescription> _prescriptions;
        public List<Prescription> Prescriptions
        {
            get
            {
                return this._prescriptions;
            }
            set
            {
                base.SetProperty(ref _prescriptions, value, "Prescriptions");
            }
        }

        public PrescriptionsViewModel()
        {

        }


        public override void OnAppearing()
        {
            UpdatePrescriptions();
        }

        /// <summary>
        /// A new empty list is assigned on every call, so bindings are notified each time even
        /// though the content is the same. The method contains no await and completes before
        /// returning.
        /// </summary>
        public async Task UpdatePrescriptions()
        {
            Prescriptions = new List<Prescription>();
            UserDialogs.Instance.HideLoading();
        }
    }
}
