/*
 * Page code that, on appearing, dismisses any loading dialog and starts the affiliations view
 * model, clears list selections, and acts on view-model property-change names by navigating back
 * or resetting and refreshing the affiliations log.
 */
using System;
using System.ComponentModel;
using CynoTix.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AffiliationsPage : ContentPage
    {
        public AffiliationsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Dismisses any loading dialog still on screen before the view model's appearing work
            // runs.
            UserDialogs.Instance.HideLoading();

            ((AffiliationsViewModel)BindingContext).OnAppearing();
        }

        /// <summary>
        /// Resetting SelectedItem to null removes the highlight so the same row can be chosen
        /// again; the reset raises this event once more with a null item.
        /// </summary>
        private void LstDocuments_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void LstDocuments_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are compared exactly and case-sensitively; an unmatched name does nothing.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                // PopAsync is not awaited, so the handler returns before the pop finishes.
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("NavigateDocument"))
            {
            }
            else if (e.PropertyName.Equals("DocumentLog"))
            {
                var log = ((DocumentsViewModel)BindingContext).DocumentLog;
                ((DocumentViewModel)FrmDocument.Content.BindingContext).DocumentsLog = log;
            }
            else if (e.PropertyName.Equals("NavigateClosePopup"))
            {
                ((AffiliationsViewModel)BindingContext).Affiliationslog = null;
                ((AffiliationsViewModel)BindingContext).UpdateAffiliationslogs();
            }
        }
    }
}
