/*
 * Manages the measure task schedules of one subjects log, with the bound TaskSchedulesViewModel
 * doing the work. Appearing loads schedules for the stored log as the Measure type. A NavigateBack
 * property change updates schedules, then leaves the page. Delete buttons store their row's
 * schedule on the view model, which removes it after the user confirms.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxreLio.Models;
using BelriTro.Models;
using BelriTro.Services;
using CynoTix.ViewModels;
using CynoTix.Models.BelriTro;
using Acr.UserDialogs;
using BelriTro.Helpers;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppProgrammedMeasuresPage : ContentPage
    {
        /// <summary>
        /// Set by the constructor and handed to the view model each time the page appears.
        /// </summary>
        Subjectslog _subjectslog = null;

        public SettingsAppProgrammedMeasuresPage(Subjectslog subjectslog)
        {
            InitializeComponent();

            _subjectslog = subjectslog;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ((TaskSchedulesViewModel)BindingContext).OnAppearing(_subjectslog, TaskScheduleType.Measure);

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            ((TaskSchedulesViewModel)BindingContext).OnDisappearing();

        }


        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "NavigateBack")
            {
                // The loading indicator covers the awaited update, and the page is popped only
                // once the update has finished.
                UserDialogs.Instance.ShowLoading();

                await ((TaskSchedulesViewModel)BindingContext).UpdateTaskSchedules();

                UserDialogs.Instance.HideLoading();

                await Navigation.PopAsync();
            }
        }
          async Task ConfirmDeleteMeasureSchedule()
          {
             if (await UserDialogs.Instance.ConfirmAsync( CynoTix.assets.resources.Languages.do_you_confirm_the_elimination_of_the_scheduled_measure))
                {
                     ((TaskSchedulesViewModel)BindingContext).RemoveTaskSchedule();
                }
          }
          void CmdDelete_Clicked(object sender, EventArgs e)
         {

             // The button's binding context is its row's TaskSchedules item, stored as
             // TaskScheduleToDelete before the confirmation dialog calls RemoveTaskSchedule.
             var button = sender as Button;

             ((TaskSchedulesViewModel)BindingContext).TaskScheduleToDelete = button.BindingContext as TaskSchedules;
             ConfirmDeleteMeasureSchedule();

         }


    }



}
