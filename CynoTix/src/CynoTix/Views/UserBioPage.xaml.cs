/*
 * Hands a Subjectslog to the page's view model, and when a NavigateBack change arrives, saves the
 * user bio behind a loading indicator before leaving the page.
 */
using CynoTix.ViewModels;
using IxreLio.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Acr.UserDialogs;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBioPage : ContentPage
    {
        public UserBioPage(Subjectslog subjectslog)
        {
            InitializeComponent();
            (BindingContext as UserBioViewModel).Subjectslog = subjectslog;
        }

        protected override void OnAppearing()
        {
            (BindingContext as UserBioViewModel).OnAppearing();
        }

        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property name is ignored, so only NavigateBack leads to saving and
            // popping the page.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                UserDialogs.Instance.ShowLoading();
                await (BindingContext as UserBioViewModel).SaveUserBio();
                UserDialogs.Instance.HideLoading();
                // The pop waits until the save has finished and the loading indicator is hidden.
                await Navigation.PopAsync();
            }
        }
    }
}
