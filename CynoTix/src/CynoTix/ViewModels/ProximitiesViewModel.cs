/*
 * Loads proximity records with ProximitiesLog.GetAll(50) each time the page appears. It stores the
 * item the user picks in SelectedProximity and raises a change notification named after the
 * command, which listeners can use to react to the selection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CynoTix.Views;
using BelriTro.Models;
using BelriTro.ViewModels;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    public class ProximitiesViewModel : BaseViewModel
    {
        private List<ProximitiesLog> _proximities;
        public List<ProximitiesLog> Proximities
        {
            get => this._proximities;
            set => this.SetProperty(ref this._proximities, value);
        }
        public ProximitiesLog SelectedProximity;

        public ProximitiesViewModel()
        {
        }
        public override void OnAppearing()
        {
            InitProximities();
        }
        private async Task InitProximities()
        {
            // The list is reloaded on every appearance and replaces the previous one. The call
            // from OnAppearing is not awaited.
            Proximities = await ProximitiesLog.GetAll(50);
        }
        public ICommand ProximityLocationCommand => new Command((object item) =>
        {
            // Because of the as cast, an argument that is not a ProximitiesLog leaves
            // SelectedProximity null, and the notification is still raised.
            SelectedProximity = item as ProximitiesLog;
            OnPropertyChanged("ProximityLocationCommand");
        });
    }
}
