/*
 * Shows warning task schedules for a subject log by delegating to the TaskSchedulesViewModel in
 * its BindingContext. On appearing it has the view model load schedules of the Warning type for
 * the stored log, then hides the loading dialog; on disappearing it notifies the view model. A
 * delete button hands its row's TaskSchedules to the view model, and a confirmation dialog decides
 * whether it is removed. A "NavigateBack" property change refreshes the schedules before popping
 * the page.
 */
using CynoTix.Models.BelriTro;
using CynoTix.ViewModels;
using IxreLio.Models;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningsPage : ContentPage
    {
        /// <summary>
        /// Null when the parameterless constructor is used, and passed as-is to the view model on
        /// each appearance.
        /// </summary>
        Subjectslog _subjectslog;

        public WarningsPage()
        {
            InitializeComponent();
        }

        public WarningsPage(Subjectslog subjectslog)
        {
            _subjectslog = subjectslog;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ((TaskSchedulesViewModel)this.BindingContext).OnAppearing(_subjectslog, TaskScheduleType.Warning);

            // Runs only after loading finishes, so the loading dialog stays up while schedules are
            // fetched.
            UserDialogs.Instance.HideLoading();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            ((TaskSchedulesViewModel)this.BindingContext).OnDisappearing();
        }

        void DevicesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        void CmdAttiva_Clicked(object sender, EventArgs e)
        {
        }

        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await ((TaskSchedulesViewModel)this.BindingContext).UpdateTaskSchedules();
                await this.Navigation.PopAsync();
            }
        }

        async Task ConfirmDeleteWarningslog()
        {
            if (await UserDialogs.Instance.ConfirmAsync(assets.resources.Languages.do_you_confirm_the_deletion_of_the_reminder))
            {
                ((TaskSchedulesViewModel)this.BindingContext).RemoveTaskSchedule();

            }

        }

        void CmdDelete_Clicked(object sender, EventArgs e)
        {
            // The button's BindingContext is taken as the schedule to delete.
            var button = sender as Button;
            ((TaskSchedulesViewModel)this.BindingContext).TaskScheduleToDelete = button.BindingContext as TaskSchedules;

            ConfirmDeleteWarningslog();
        }
    }
}
