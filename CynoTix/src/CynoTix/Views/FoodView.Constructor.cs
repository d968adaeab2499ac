/*
 * Gives the view a fresh FoodViewModel as binding context, and announces a BindingContext change
 * whenever a Food sender publishes ConnectionSynced.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelriTro.Models;
using CynoTix.Helpers;
using CynoTix.ViewModels;
using BelriTro.Data;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodView : ContentView
    {
        public FoodView()
        {
            InitializeComponent();
            var foodViewModel = new FoodViewModel();
            foodViewModel.PropertyChanged += OnPropertyChanged;
            this.BindingContext = foodViewModel;

            // Only messages whose sender is a Food reach this handler.
            MessagingCenter.Subscribe<Food>(this, MessageKeys.ConnectionSynced, (m) =>
            {
                OnPropertyChanged(nameof(BindingContext));
            });
        }
    }
}
