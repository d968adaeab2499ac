/*
 * Loads the logged-in user's affiliation records from the remote service each time the page
 * appears. It exposes them to the view along with a single selected record that a command can
 * reset to a blank one.
 */
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using BelriTro.ViewModels;
using ZXing.Mobile;
using Plugin.Media;
using ZXing;
using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    public class AffiliationsViewModel : BaseViewModel
    {
        private List<Affiliationslog> _affiliationslogs;
        private Affiliationslog _affiliationslog;

        public List<Affiliationslog> Affiliationslogs
        {
            get => _affiliationslogs;
            set => SetProperty(ref _affiliationslogs, value);
        }

        public Affiliationslog Affiliationslog
        {
            get => _affiliationslog;
            set => SetProperty(ref _affiliationslog, value);
        }

        public AffiliationsViewModel()
        {
            
        }

        public override void OnAppearing()
        {
            // Started without being awaited, so the page appears before the list arrives. The
            // list's property setter raises the change once the data is assigned.
            UpdateAffiliationslogs();
        }

        public async Task UpdateAffiliationslogs()
        {
            // Looks up the logged user first and then passes its Id2 to the remote query. The
            // whole list is replaced on each call, not merged.
            Affiliationslogs = await Affiliationslog.GetByUserRemote((await Subjectslog.FindLoggedUser()).Id2);
        }

        public ICommand NewDocumentCommand
        {
            get
            {
                // Replaces the selected record with a new empty instance. The view stops referring
                // to the previous selection.
                return new Command(() => {
                    Affiliationslog = new Affiliationslog();
                });
            }
        }
    }
}
