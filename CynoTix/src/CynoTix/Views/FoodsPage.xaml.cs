/*
 * Code-behind for a meal list page. A tapped meal is stored on the page's FoodsViewModel. The
 * resulting "Meal" change notification copies it into the view model of the nested FrmFood
 * content. A "NavigateBack" notification pops the page, and "NavigateClosePopup" clears the meal.
 */
using System;
using System.ComponentModel;
using CynoTix.ViewModels;
using BelriTro.Helpers;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodsPage : ContentPage
    {

        public FoodsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Dismisses any loading dialog still showing once the page is visible.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void LstMeals_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // deselect listview
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Setting Meal triggers the "Meal" branch of OnPropertyChanged.
        /// </summary>
        private void LstMeals_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((FoodsViewModel)BindingContext).Meal = (Meal)e.Item;
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as exact, case-sensitive strings.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("Meal"))
            {
                // Clearing the meal on popup close also passes null through here.
                Meal meal = ((FoodsViewModel)BindingContext).Meal;
                ((FoodViewModel)FrmFood.Content.BindingContext).Meal = meal;
            }
            else if (e.PropertyName.Equals("NavigateClosePopup"))
            {
                ((FoodsViewModel)BindingContext).Meal = null;
            }
        }
    }
}
