/*
 * Code-behind for a debug workouts settings page that hands its appearing event to the view model
 * in BindingContext and clears list selection so tapped rows don't stay highlighted.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CynoTix.ViewModels;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppDebugWorkoutsPage : ContentPage
    {
        public SettingsAppDebugWorkoutsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast requires BindingContext to be a SettingsAppDebugWorkoutsViewModel; if it is
        /// null, the call throws.
        /// </summary>
        protected override void OnAppearing()
        {
            ((SettingsAppDebugWorkoutsViewModel)BindingContext).OnAppearing();
        }

        private void LstMeasures_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void Lst_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }

}
