/*
 * Resets the date and time pickers to the current moment whenever the page appears and refreshes
 * workouts; the button's delete handler refreshes again afterwards, and leaving the page
 * disconnects.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestClearSessionPage : ContentPage
    {
        public TestClearSessionPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so any earlier picker choice is overwritten.
            _datePicker.Date = DateTime.Now;
            _timePicker.Time = DateTime.Now.TimeOfDay;

            UpdateWorkouts();
        }

        protected override void OnDisappearing()
        {
            Disconnect();
        }

        async System.Threading.Tasks.Task Disconnect()
        {
        }

        void UpdateWorkouts()
        {
        }

        async System.Threading.Tasks.Task DeleteWorkouts()
        {
            // Adds the picked time-of-day to the picked date, so the date plus 14:30 gives that
            // day at 14:30.
            DateTime start = _datePicker.Date + _timePicker.Time;

            UpdateWorkouts();
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            DeleteWorkouts();
        }
    }
}
