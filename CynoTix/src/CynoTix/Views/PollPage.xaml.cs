/*
 * Shows a poll screen driven by a PollViewModel set as the binding context. Appearing is passed on
 * to the view model, and a property-change handler either rebuilds the section views or pops the
 * page.
 */
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using BelriTro.Helpers;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    public partial class PollPage : ContentPage
    {
        public PollPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.BindingContext as PollViewModel).OnAppearing();
        }

        private void BuildPollItems()
        {
            // Clearing first stops repeated rebuilds from stacking duplicate sections.
            stkContainer.Children.Clear();

            foreach (var item in (this.BindingContext as PollViewModel).PollSections)
            {
                var viewComponent = new PollSectionView(item);
                stkContainer.Children.Add(viewComponent);
            }
        }

        /// <summary>
        /// The handler is async void so it can await the pop. Property names are matched as literal
        /// strings, and any other name is ignored.
        /// </summary>
        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NavigateBack":
                    await Navigation.PopAsync();
                    break;
                case "PollSections":
                    BuildPollItems();
                    break;
            }
        }
    }
}
