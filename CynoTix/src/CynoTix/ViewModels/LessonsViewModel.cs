/*
 * Loads the logged-in subject's lessons from the remote source each time the page appears, and
 * exposes them as Lessonslogs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTro.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
using IxreLio.Models;

namespace CynoTix.ViewModels
{
    public class LessonsViewModel : BaseViewModel
    {
        private List<Lessonslog> _lessonslogs;
        public List<Lessonslog> Lessonslogs { get { return _lessonslogs; } set { SetProperty(ref _lessonslogs, value); } }

        public LessonsViewModel()
        {
        }

        public override void OnAppearing()
        {
            UpdateLessons();
        }

        public async Task UpdateLessons()
        {
            try
            {
                // Looks up the logged-in subject first and queries by its Id. No catch is present,
                // so a failure leaves Lessonslogs unchanged and, since OnAppearing does not await
                // this task, is not reported there.
                Lessonslogs = await Lessonslog.GetBySubjectlogRemote((await Subjectslog.FindLoggedUser()).Id);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
