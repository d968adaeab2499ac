/*
 * Shows a launcher page with one round icon button and caption per workout activity, each opening
 * a real-time monitor page for that workout's Id. The constructor builds the buttons once, and
 * each appearance forwards to the bound view model and hides any loading dialog. A property-change
 * handler rebuilds the buttons or pops back, depending on the property name.
 */
using CynoTix.ViewComponents;
using BelriTro.Models;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutsLauncherPage : ContentPage
    {
        /// <summary>
        /// Builds one icon button per workout type at construction; the "WorkoutsList" notification
        /// clears the container and rebuilds them.
        /// </summary>
        public WorkoutsLauncherPage()
        {
            InitializeComponent();

            CreateWorkoutsButtons();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ViewModels.WorkoutsLauncherViewModel)BindingContext).OnAppearing();

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void CreateWorkoutsButtons()
        {
            // Buttons are added in the order that WorkoutsActivities.Values enumerates.
            foreach (var wo in BelriTro.Models.Workouts.WorkoutsActivities.Values)
            {
                this.CreateWorkoutButton(wo);
            }
        }

        private void CreateWorkoutButton(Workouts workout)
        {
            StackLayout WoHeader = new StackLayout
            {
                Margin = new Thickness(10)
            };

            // The "roundFrame" style must exist in this page's Resources, or the lookup throws.
            Frame RoundFrame = new Frame
            {
                Style = (Style)Resources["roundFrame"],
                HorizontalOptions = LayoutOptions.Center
            };

            // A CornerRadius of 40 is half the 80-unit width and height, so the button renders as
            // a circle.
            Button SelectionButton = new Button
            {
                StyleClass = new System.Collections.Generic.List<string>() { "FontAwesome" },
                BackgroundColor = Color.Transparent,
                WidthRequest = 80,
                HeightRequest = 80,
                CornerRadius = 40,
                Text = workout.Icon,
                Padding = new Thickness(0),
                FontSize = 35,
                TextColor = Color.FromHex("#5DA2EF"),
                HorizontalOptions = LayoutOptions.Center
            };

            // The lambda captures this call's workout, so each button passes its own Id.
            SelectionButton.Clicked += (s, e) =>
            {
                WoButton_Clicked(workout.Id);
            };

            Label WoLabel = new Label
            {
                Text = workout.Name1,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            RoundFrame.Content = SelectionButton;

            WoHeader.Children.Add(RoundFrame);
            WoHeader.Children.Add(WoLabel);

            WorkoutsCmdsContainer.Children.Add(WoHeader);
        }

        private void WoButton_Clicked(Byte workoutId)
        {
            // The monitor page receives the workout Id and 0d.
            Navigation.PushAsync(new ViewComponents.WorkoutsRealTimeMonitorPage(workoutId, 0d));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("WorkoutsList"))
            {
                // Clearing first stops the rebuild from appending a second set of buttons after
                // the old ones.
                WorkoutsCmdsContainer.Children.Clear();
                CreateWorkoutsButtons();
            }
            else if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
        }
    }
}
