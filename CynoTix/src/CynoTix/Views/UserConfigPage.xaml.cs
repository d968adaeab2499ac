/*
 * Code-behind that keeps the record and context it was built with and hands them to its view model
 * each time the page appears. The view model drives navigation and the photo preview by raising
 * property-change notifications, whose names the handler below matches.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using IxreLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CynoTix.ViewModels;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserConfigPage : ContentPage
    {
        Subjectslog _subjectslog;
        UserConfigContext _context;

        public UserConfigPage(Subjectslog subjectslog, UserConfigContext context = UserConfigContext.Config)
        {
            InitializeComponent();
            _subjectslog = subjectslog;
            _context = context;
        }

        protected override void OnAppearing()
        {
            // BindingContext must be a UserConfigViewModel; otherwise the cast yields null and the
            // call throws.
            UserDialogs.Instance.HideLoading();
            (BindingContext as UserConfigViewModel).OnAppearing(_subjectslog, _context);
        }

        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(UserConfigViewModel.UserConfigUndo)))
                Application.Current.MainPage = new WelcomePage();

            else if (e.PropertyName.Equals(nameof(UserConfigViewModel.NavigateBack)) || e.PropertyName.Equals("NavigateBackSaved"))
                await Navigation.PopAsync();

            else if (e.PropertyName.Equals(nameof(UserConfigViewModel.NavigateBack2)))
            {
                // Removes the page beneath this one and then pops, so two levels close at once.
                // For example, the stack [A, B, this] ends on A.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                await Navigation.PopAsync();
            }

            else if (e.PropertyName.Equals(nameof(UserConfigViewModel.SavedImageSources)))
            {
                imgPhoto.Source = (BindingContext as UserConfigViewModel).SavedImageSources;
                imgPhoto.IsVisible = imgPhoto.Source != null;

                // The camera label shows only when no photo is set.
                lblCamera.IsVisible = imgPhoto.Source == null;
            }
        }

        void Entry_Uppercase(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Null or empty text is left unchanged.
            if (string.IsNullOrEmpty((sender as Entry).Text))
                return;

            (sender as Entry).Text = (sender as Entry).Text.ToUpper();
        }

        void SiteslogAutocompleteView_SiteslogTapped(System.Object sender, System.EventArgs e)
        {
            (BindingContext as UserConfigViewModel).BirthsiteTapped(e == null ? null : ((Xamarin.Forms.ItemTappedEventArgs)e).Item as Siteslog);
        }
    }
}
