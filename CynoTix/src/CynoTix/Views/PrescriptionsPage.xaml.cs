/*
 * Shows the prescriptions list, hands page appearance to its PrescriptionsViewModel, clears each
 * list selection, and pops the page when a NavigateBack property change arrives.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CynoTix.ViewModels;
using CynoTix.ViewComponents;
using BelriTro.Helpers;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrescriptionsPage : ContentPage
    {
        public PrescriptionsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The BindingContext must already be a PrescriptionsViewModel, or this cast throws.
        /// </summary>
        protected override void OnAppearing()
        {
            ((PrescriptionsViewModel)this.BindingContext).OnAppearing();
        }

        private void LstPrescriptions_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var list = (ListView)sender;
            // Clearing the selection lets the same row be chosen again; it also raises
            // ItemSelected once more with a null item.
            list.SelectedItem = null;
        }

        private void LstPrescriptions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name is ignored.
            if (e.PropertyName.Equals("NavigateBack")) Navigation.PopAsync();
        }
    }
}
