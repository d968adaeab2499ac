/*
 * Backs the certificates screen. On appearing it loads the logged user's certificates from the
 * server, gives each one a preview address built from its file name, and exposes them newest
 * first. Certificateslog holds the single certificate being created or edited.
 */
using Acr.UserDialogs;
using IxreLio.Models;
using BelriTro.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Linq;

namespace CynoTix.ViewModels
{
    public class CertificatesViewModel : BelriTro.ViewModels.BaseViewModel
    {
        List<Certificateslog> _certificateslogs;
        public List<Certificateslog> Certificateslogs
        {
            get { return _certificateslogs; }
            set { SetProperty(ref _certificateslogs, value); }
        }

        Certificateslog _certificateslog;
        public Certificateslog Certificateslog
        {
            get { return _certificateslog; }
            set { SetProperty(ref _certificateslog, value); }
        }

        public CertificatesViewModel()
        {            
        }

        void NewCertificate()
        {            
            // A new certificate starts at the current date and time.
            Certificateslog = new Certificateslog();
            Certificateslog.StartDate = DateTime.Now;
        }

        internal void EditCertificate(Certificateslog certificateslog)
        {
            // The preview address is the API base plus the file name as a query value; without a
            // file name it is null, so no image is requested.
            certificateslog.RemoteImage = String.IsNullOrEmpty(certificateslog.FileName) ? null : Globals.ApiUrl + "Certificateslog/Preview?filename=" + certificateslog.FileName;
            
            Certificateslog = certificateslog;
        }

        public override void OnAppearing()
        {            
            UpdateCertificates();
        }

        public async Task UpdateCertificates()
        {
            UserDialogs.Instance.ShowLoading();

            try
            {
                var subjectslog = await Subjectslog.FindLoggedUser();
                // Throws if there is no logged user or the result is null; the loading dialog
                // is still closed.
                var certificates = await Certificateslog.GetByUserRemote(subjectslog.Id);
                foreach(var c in certificates)
                    c.RemoteImage = String.IsNullOrEmpty(c.FileName) ? null : Globals.ApiUrl + "Certificateslog/Preview?filename=" + c.FileName;
                // Sorted by StartDate descending, so the most recent certificate comes first.
                Certificateslogs = certificates.OrderByDescending(c => c.StartDate).ToList();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public ICommand NewCertificateCommand
        {
            get
            {
                return new Command(() => NewCertificate());
            }
        }
    }
}
