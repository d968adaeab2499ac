/*
 * Code-behind for a notes page that passes its appear and disappear events to the NotesViewModel
 * in BindingContext, and sends each note's edit or delete button to it.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CynoTix.Services;
using CynoTix.Models;
using IxreLio.Models;
using CynoTix.ViewModels;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesPage : ContentPage
    {
        public NotesPage()
        {
            InitializeComponent();
        }
     
        protected override async void OnAppearing()
        {
            base.OnAppearing();        
            // BindingContext must already be a NotesViewModel, because the cast result is used
            // without a check.
            await (BindingContext as NotesViewModel).OnAppearing();
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();            
            (BindingContext as NotesViewModel).OnDisappearing();
        }
        /// <summary>
        /// Pops this page off the navigation stack only for a property named NavigateBack; other
        /// names are ignored.
        /// </summary>
        async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// The button's BindingContext is the NotesLog of its row; anything else reaches the view
        /// model as null.
        /// </summary>
        void NotesEdit_Clicked(object sender, System.EventArgs e)
        {
            (BindingContext as NotesViewModel).EditNote((((Button)sender).BindingContext) as NotesLog);
        }
        void NotesDelete_Clicked(object sender, System.EventArgs e)
        {            
            (BindingContext as NotesViewModel).DeleteNote((((Button)sender).BindingContext) as NotesLog);
        }
    }
}
