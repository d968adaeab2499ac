/*
 * Shows a privacy settings page whose state lives in a UserPrivacyViewModel held as the binding
 * context. The constructor hands that view model its Subjectslog and context, and appearing is
 * forwarded to it. View-model property names drive the page: PrivacyItems rebuilds one
 * PrivacyItemView per item, while NavigateNext and NavigateBack both save the items.
 */
using CynoTix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CynoTix.ViewModels;
using System.ComponentModel;
using Xamarin.Essentials;
using System;
using CynoTix.ViewComponents;
using IxreLio.Models;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPrivacyPage : ContentPage
    {
        public UserPrivacyPage(Subjectslog subjectslog, string context = "config")
        {
            InitializeComponent();

            (BindingContext as UserPrivacyViewModel).Subjectslog = subjectslog;
            (BindingContext as UserPrivacyViewModel).Context = context;
        }

        protected override void OnAppearing()
        {
            (BindingContext as UserPrivacyViewModel).OnAppearing();
        }

        void CreatePrivacyItems()
        {
            // Clearing first keeps repeated PrivacyItems notifications from stacking duplicate
            // rows.
            stkItems.Children.Clear();

            foreach (var p in (BindingContext as UserPrivacyViewModel).PrivacyItems.Values)
            {
                PrivacyItemView privacyItemView = new PrivacyItemView(p);
                privacyItemView.BindingContext = p;
                stkItems.Children.Add(privacyItemView);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateNext"))
            {
                (BindingContext as UserPrivacyViewModel).SavePrivacyItems();
            }
            else if (e.PropertyName.Equals("PrivacyItems"))
            {
                CreatePrivacyItems();
            }
            else if (e.PropertyName.Equals("NavigateBack"))
            {
                (BindingContext as UserPrivacyViewModel).SavePrivacyItems();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The task is discarded, so the tap returns at once without awaiting the launch.
            _ = Launcher.OpenAsync(new Uri(CynoTix.assets.resources.Languages.privacy_policy_target));
        }
    }
}
