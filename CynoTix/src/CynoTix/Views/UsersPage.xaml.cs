/*
 * Lists Subjectslog records and turns view-model notifications into navigation. Appearing hides
 * the loading dialog and forwards to the view model, and a tapped row goes to EditSubjectslog. The
 * property-change handler maps "NavigateBack" to a pop, "Subjectslog" to UserMenuPage and
 * "NewSubjectslog" to UserConfigPage.
 */
using CynoTix.ViewModels;
using IxreLio.Models;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsersPage : ContentPage
    {
        public UsersPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            ((UsersViewModel)BindingContext).OnAppearing();
        }
        /// <summary>
        /// Clearing the selection keeps rows from staying highlighted and re-raises ItemSelected
        /// with a null item, which this handler just clears again.
        /// </summary>
        private void LstSubjectslogs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
        /// <summary>
        /// The cast assumes every list item is a Subjectslog.
        /// </summary>
        private void LstSubjectslogs_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((UsersViewModel)BindingContext).EditSubjectslog((Subjectslog)e.Item);
        }
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }

            else if (e.PropertyName.Equals("Subjectslog"))
            {
                // Uses whatever Subjectslog the view model holds when the change is raised.
                UserMenuPage subjectslogPage = new UserMenuPage(((UsersViewModel)BindingContext).Subjectslog);
                Navigation.PushAsync(subjectslogPage);
            }
            else if (e.PropertyName.Equals("NewSubjectslog"))
            {
                // A new record starts with the LINKED_USER role and opens in the Linked context.
                UserConfigPage subjectConfigPage = new UserConfigPage(new Subjectslog { AppRole = Subjectslog.LINKED_USER }, UserConfigContext.Linked);
                Navigation.PushAsync(subjectConfigPage);
            }
        }
    }
}
