/*
 * Hosts a workout monitor screen: the constructor hands the workout id to the view model bound in
 * XAML, and appearance is forwarded to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CynoTix.ViewModels;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutsMonitorPage : ContentPage
    {
        public WorkoutsMonitorPage(byte workoutId)
        {
            // Must run before the cast below, which expects the XAML to have set a
            // WorkoutsMonitorViewModel as BindingContext.
            InitializeComponent();
            ((WorkoutsMonitorViewModel)this.BindingContext).WorkoutId = workoutId;
        }

        #region Métodos
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((WorkoutsMonitorViewModel)this.BindingContext).OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // False leaves the back press to default handling.
            return false;
        }
        #endregion

        #region Eventos
        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }
        #endregion
    }
}
