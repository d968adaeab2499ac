/*
 * Each time the page appears, it tells its NewsViewModel binding context and then hides the shared
 * loading dialog; it pops itself off the navigation stack when its handler sees a NavigateBack
 * property change.
 */
namespace CynoTix.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using CynoTix.ViewModels;
    
    
    public partial class NewsPage : global::Xamarin.Forms.ContentPage {

        public NewsPage() {
            InitializeComponent();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            (this.BindingContext as NewsViewModel).OnAppearing();

            // Runs only after the view model's OnAppearing call returns.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Other property names are ignored.
        /// </summary>
        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if(e.PropertyName == "NavigateBack") {
                await this.Navigation.PopAsync();
            }
        }
    }
}
