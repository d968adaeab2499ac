/*
 * Lets the user set a minimum and maximum per measure for one workout. The constructor gives the
 * view model its log and workout id, shows a loading indicator and calls Init; after that, the
 * view model's property-change notifications drive the page. On "WorkoutsMeasuresSettingsItems",
 * the page builds one label, range slider and separator group for each item whose measure has a
 * config entry, then hides the indicator. On "NavigateBack", it copies the slider ranges back into
 * the items, awaits SaveSettings and pops the page.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using CynoTix.ViewModels;
using BelriTro.Models;
using IxreLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Acr.UserDialogs;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAppWorkoutPage : ContentPage
    {
        public SettingsAppWorkoutPage(byte workoutId, Subjectslog subjectslog)
        {
            InitializeComponent();
            ((SettingsAppWorkoutViewModel)BindingContext).Subjectslog = subjectslog;
            ((SettingsAppWorkoutViewModel)BindingContext).WorkoutId = workoutId;
            // The indicator stays visible until OnPropertyChanged handles
            // "WorkoutsMeasuresSettingsItems" after the rows are built.
            UserDialogs.Instance.ShowLoading();
            ((SettingsAppWorkoutViewModel)BindingContext).Init();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ((SettingsAppWorkoutViewModel)BindingContext).OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            ((SettingsAppWorkoutViewModel)BindingContext).OnDisappearing();
        }

        private void CreateItems()
        {
            // Clearing first means a repeated items notification rebuilds the rows instead of
            // appending duplicates.
            StkContainer.Children.Clear();
            foreach (var item in ((SettingsAppWorkoutViewModel)BindingContext).WorkoutsMeasuresSettingsItems)
            {
                // Items with no config entry get no row, so rows and items are not matched one to
                // one; ReadItemsValues repeats this same test to stay aligned.
                if (((SettingsAppWorkoutViewModel)BindingContext).MeasuresConfigById.ContainsKey(item.MeasuresId))
                {
                    var textLabel = new Label { 
                        Text = ((SettingsAppWorkoutViewModel)BindingContext).MeasuresConfigById[item.MeasuresId].Name.ToUpper(),
                        Padding = new Thickness(10, 0),
                        FontSize = 14,
                    };
                    textLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                    // The slider's bounds come from RangeMinValue and RangeMaxValue, and its knobs
                    // start at the item's stored MinValue and MaxValue.
                    var range = new Syncfusion.SfRangeSlider.XForms.SfRangeSlider { 
                        Orientation = Syncfusion.SfRangeSlider.XForms.Orientation.Horizontal,
                        ShowRange = true,
                        TickPlacement = Syncfusion.SfRangeSlider.XForms.TickPlacement.BottomRight,
                        ToolTipPrecision = item.TooltipPrecision,
                        TickFrequency = item.TickFrequency,
                        Minimum = item.RangeMinValue,
                        Maximum = item.RangeMaxValue,
                        ShowValueLabel = true,
                        StepFrequency = item.StepFrequency,
                        HeightRequest = 80,
                        RangeStart = item.MinValue,
                        RangeEnd = item.MaxValue,
                    };
                    range.SetDynamicResource(Syncfusion.SfRangeSlider.XForms.SfRangeSlider.BackgroundColorProperty, "Elevation1BackgroundColor");
                    range.SetDynamicResource(Syncfusion.SfRangeSlider.XForms.SfRangeSlider.TrackColorProperty, "SecondaryTextColor");
                    range.SetDynamicResource(Syncfusion.SfRangeSlider.XForms.SfRangeSlider.TrackSelectionColorProperty, "SuccessColor");
                    range.SetDynamicResource(Syncfusion.SfRangeSlider.XForms.SfRangeSlider.LabelColorProperty, "SecondaryTextColor");
                    range.SetDynamicResource(Syncfusion.SfRangeSlider.XForms.SfRangeSlider.KnobColorProperty, "ServiceColor_settings");
                    var lineDrawing = new BoxView
                    {
                        Margin = new Thickness(10),
                        HeightRequest = 1,
                    };
                    lineDrawing.SetDynamicResource(Syncfusion.SfRangeSlider.XForms.SfRangeSlider.BackgroundColorProperty, "ServiceColor_settings");
                    // The group's child order is label, slider, line, and ReadItemsValues depends
                    // on the slider sitting at Children[1].
                    var stkContainer = new StackLayout();
                    stkContainer.Children.Add(textLabel);
                    stkContainer.Children.Add(range);
                    stkContainer.Children.Add(lineDrawing);
                    StkContainer.Children.Add(stkContainer);
                }
            }            
        }
        private void ReadItemsValues()
        {
            // The index counts built rows, not items, so it advances only for items that pass the
            // config check. With items A (configured), B (not) and C (configured), row 0 maps to A
            // and row 1 maps to C.
            int index = 0;
            foreach (var item in ((SettingsAppWorkoutViewModel)BindingContext).WorkoutsMeasuresSettingsItems)
            {
                if (((SettingsAppWorkoutViewModel)BindingContext).MeasuresConfigById.ContainsKey(item.MeasuresId))
                {
                    // This works only while the items and the config map are unchanged since
                    // CreateItems ran.
                    if (StkContainer.Children[index++] is StackLayout container)
                    {
                        if (container.Children[1] is Syncfusion.SfRangeSlider.XForms.SfRangeSlider range)
                        {
                            // Writes the edited range straight into the item objects from the view
                            // model's collection.
                            item.MinValue = range.RangeStart;
                            item.MaxValue = range.RangeEnd;
                        }
                    }
                }
            }
        }

        private async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WorkoutsMeasuresSettingsItems":
                    CreateItems();
                    UserDialogs.Instance.HideLoading();
                    break;
                // Values are read before SaveSettings is awaited, and the page pops only after
                // saving completes.
                case "NavigateBack":
                    UserDialogs.Instance.ShowLoading();
                    ReadItemsValues();
                    await ((SettingsAppWorkoutViewModel)BindingContext).SaveSettings();
                    UserDialogs.Instance.HideLoading();
                    await Navigation.PopAsync();
                    break;
            }
        }
    }
}
