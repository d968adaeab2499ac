/*
 * Builds the lessons screen from the LessonsViewModel held in BindingContext, forwarding page
 * appearance to it and turning its property-change notifications into UI work. A "Lessonslogs"
 * change rebuilds the lesson stack from the model's current list, and a "NavigateBack" change pops
 * this page off the navigation stack.
 */
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonsPage : ContentPage
    {
        public LessonsPage()
        {
            InitializeComponent();
        }        

        protected override void OnAppearing()
        {
            (BindingContext as LessonsViewModel).OnAppearing();
        }

        /// <summary>
        /// Resetting the selection to null after each pick lets the same row be selected again
        /// later and raise this event again.
        /// </summary>
        private void LstLessons_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private void LstLessons_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private void CreateLessonsViews()
        {
            // Clearing first means each rebuild replaces the rows instead of appending duplicates.
            stkLessonsContainer.Children.Clear();

            List<Lessonslog> lessons = (BindingContext as LessonsViewModel).Lessonslogs;

            // A null list and an empty list both show only the placeholder label.
            if ((lessons == null) || (lessons.Count == 0))
            {
                Label lblEmpty = new Label { Text = "Nessuna lezione disponibile" };
                lblEmpty.HorizontalOptions = LayoutOptions.Center;
                lblEmpty.Margin = new Thickness(0, 20, 0, 0);
                // A dynamic resource lets the label colour follow later changes to that resource.
                lblEmpty.SetDynamicResource(Label.TextColorProperty, "ServiceColor_lessons");
                stkLessonsContainer.Children.Add(lblEmpty);
                return;
            }

            foreach (Lessonslog item in lessons)
            {
                // One LessonView per log, added in list order.
                LessonView slv = new LessonView(item);
                stkLessonsContainer.Children.Add(slv);
            }
        }

        #region PropertyChanged
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names other than these two are ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("Lessonslogs"))
            {
                CreateLessonsViews();
            }
        }
        #endregion
    }
}
