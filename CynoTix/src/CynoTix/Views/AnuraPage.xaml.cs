/*
 * Code-behind page that calls its AnuraViewModel's OnAppearing when shown, hides any loading
 * dialog, and pops itself off the navigation stack when its handler gets a NavigateBack property
 * change.
 */
using CynoTix.ViewModels;
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnuraPage : ContentPage
    {
        public AnuraPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((AnuraViewModel)BindingContext).OnAppearing();
            UserDialogs.Instance.HideLoading();
        }

        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property name triggers navigation; every other change is ignored.
            if (e.PropertyName == "NavigateBack")
            {
               await Navigation.PopAsync();
            }
        }
    }
}
