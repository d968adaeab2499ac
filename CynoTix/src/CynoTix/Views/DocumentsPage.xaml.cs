/*
 * Code-behind for a document list page that passes list taps to its DocumentsViewModel and reacts
 * to that model's property changes by name. A tapped row becomes the model's DocumentLog, and a
 * "DocumentLog" change copies that log into the DocumentViewModel behind FrmDocument's content.
 * "NavigateClosePopup" clears the selection and reloads the list, and "NavigateBack" pops the
 * page.
 */
using System;
using CynoTix.ViewModels;
using BelriTro.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsPage : ContentPage
    {
        public DocumentsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            ((DocumentsViewModel) BindingContext).OnAppearing();
        }

        private void LstDocuments_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView) sender).SelectedItem = null;
        }

        private void LstDocuments_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((DocumentsViewModel) BindingContext).DocumentLog = ((DocumentsLog) e.Item);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("NavigateBack"))
                Navigation.PopAsync();
            else if (e.PropertyName.Equals("NavigateDocument"))
            {
            }
            else if (e.PropertyName.Equals("DocumentLog"))
            {
                DocumentsLog documentLog = ((DocumentsViewModel) BindingContext).DocumentLog;
                ((DocumentViewModel) FrmDocument.Content.BindingContext).DocumentsLog = documentLog;
            }
            else if (e.PropertyName.Equals("NavigateClosePopup"))
            {
                ((DocumentsViewModel) BindingContext).DocumentLog = null;
                ((DocumentsViewModel) BindingContext).UpdateDocuments();
            }
        }

   
    }
}
