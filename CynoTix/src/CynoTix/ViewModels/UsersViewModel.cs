/*
 * Lists all subjects for a selection page and tracks the one being edited. OnAppearing reloads the
 * list each time the page shows, and new-subject requests reach the view as a NewSubjectslog
 * notification.
 */
using Acr.UserDialogs;
using BelriTro.ViewModels;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    public class UsersViewModel : BaseViewModel
    {
        List<Subjectslog> _subjectslogs;
        Subjectslog _subjectslog;
        public List<Subjectslog> Subjectslogs
        {
            get => _subjectslogs;
            set => SetProperty(ref _subjectslogs, value);
        }
        public Subjectslog Subjectslog
        {
            get => _subjectslog;
            set => SetProperty(ref _subjectslog, value);
        }
        public UsersViewModel()
        {

        }
        internal void EditSubjectslog(Subjectslog SubjectslogToEdit)
        {
            Subjectslog = SubjectslogToEdit;
        }
        public override void OnAppearing()
        {
            // Not awaited, so the page appears before the list arrives.
            UpdateSubjectslogs();
        }
        public async Task UpdateSubjectslogs()
        {
            UserDialogs.Instance.ShowLoading();
            List<Subjectslog> all = await Subjectslog.GetAll();
            // Sorted by full name in descending order, so Z comes before A.
            Subjectslogs = all.OrderByDescending(sl => sl.FullName).ToList();
            UserDialogs.Instance.HideLoading();
        }
        //Comandi
        public ICommand NewSubjectslogCommand => new Command(() =>
            {
                OnPropertyChanged("NewSubjectslog");
            });
    }
}
