/*
 * Shows one tile per configured measure, binds each tile to the view model's per-measure log data,
 * and turns the view model's property-change notifications into navigation, dialogs and a
 * manual-measure popup. Both constructors create a MeasuresViewModel and subscribe to its
 * PropertyChanged before setting it as BindingContext and loading the XAML. Tiles are rebuilt from
 * OnSizeAllocated whenever the page area changes. The view model asks for page actions by raising
 * PropertyChanged with command-like names, which OnPropertyChanged dispatches on. The manual
 * measure frame is created on one such name and dropped on another, and its MeasureEvent is routed
 * back to the view model.
 */
using Acr.UserDialogs;
using CynoTix.Services.AppConfig;
using CynoTix.ViewComponents;
using Laerdal.Dfu;
using IxreLio;
using IxreLio.Models;
using System;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasuresPage : ContentPage
    {
        /// <summary>
        /// Last allocated width times height; it starts at 0, so the first allocation with a
        /// nonzero area builds the tiles.
        /// </summary>
        private double _screenSize;
        /// <summary>
        /// Set by ShowManualMeasureFrame and set back to null on the HideNewManualMeasure
        /// notification.
        /// </summary>
        private ManualMeasureFrame _frmManualMeasure;
        
        public MeasuresPage()
        {
            // No subject log is given to the view model here.
            var viewModel = new ViewModels.MeasuresViewModel(null);
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            InitializeComponent();
        }
        public MeasuresPage(Subjectslog subjectslog)
        {
            var viewModel = new ViewModels.MeasuresViewModel(subjectslog);
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ViewModels.MeasuresViewModel)BindingContext).OnAppearing();
            UserDialogs.Instance.HideLoading();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((ViewModels.MeasuresViewModel)BindingContext).OnDisappearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Only the area is compared, so a resize that swaps width and height keeps the same
            // product and does not rebuild the tiles.
            if( _screenSize != width*height ) {
                // Half the width, clamped to 150..200: width 360 gives 180, width 250 gives 125
                // and then 150, and width 500 gives 250 and then 200.
                CreateMeasuresFrames(Math.Max(150, Math.Min(200, (int)(width / 2))));
                _screenSize = width * height;
            }
        }

        private void CreateMeasuresFrames(int width)
        {
            // Clearing first keeps a rebuild from adding a second set of tiles.
            layMeasures.Children.Clear();
            LastMeasureValueFrame mf;
            foreach (MeasureConfig m in Globals.AppConfig.Measures.Values) {
                // The sleep measure gets the sleep subclass, which binds its icon value instead of
                // the formatted value.
                if (m.Key == "sleep") {
                    mf = new LastMeasureSleepFrame(m.Key, m.Name, m.Icon, m.Unit, width) {
                        WidthRequest = width
                    };  
                    // Paths are built from the measure's prefix, so a prefix X binds to
                    // XLogData.FormattedValue on the view model.
                    mf.SetBinding(LastMeasureSleepFrame.IconValueProperty, $"{m.Prefix}LogData.FormattedValue");
                } else {
                    mf = new LastMeasureValueFrame(m.Key, m.Name, m.Icon, m.Unit, width) {
                        WidthRequest = width
                    };  
                    mf.SetBinding(LastMeasureValueFrame.FormattedValueProperty, $"{m.Prefix}LogData.FormattedValue");
                }
                // These bindings apply to both tile kinds, since the sleep frame is held as a
                // LastMeasureValueFrame.
                mf.SetBinding(LastMeasureValueFrame.TimestampProperty, $"{m.Prefix}LogData.Timestamp");
                mf.SetBinding(LastMeasureValueFrame.FormattedMinValueProperty, $"{m.Prefix}LogData.FormattedMinValue");
                mf.SetBinding(LastMeasureValueFrame.FormattedMaxValueProperty, $"{m.Prefix}LogData.FormattedMaxValue");
                mf.SetBinding(LastMeasureValueFrame.OverRangeProperty, $"{m.Prefix}LogData.OverRange");
                // Tapping a tile runs the view model's MeasureDetailCommand with the measure key,
                // because the binding resolves against the inherited BindingContext.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer() {
                    CommandParameter = m.Key,
                };
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "MeasureDetailCommand");
                mf.GestureRecognizers.Add(tapGestureRecognizer);
                // An icon tap is separate from a tile tap and clears that measure's over-range
                // state.
                mf.IconTapped += LastMeasureValueFrame_IconTapped;
                layMeasures.Children.Add(mf);
            }
        }

        private void LastMeasureValueFrame_IconTapped(object sender, EventArgs e)
        {
            ((ViewModels.MeasuresViewModel)BindingContext).ResetOverRange(((LastMeasureValueFrame)sender).Key);
        }

        private void ShowManualMeasureFrame()
        {
            var subjectslog = ((ViewModels.MeasuresViewModel)BindingContext).Subjectslog;
            _frmManualMeasure = new ManualMeasureFrame(subjectslog);
            _frmManualMeasure.MeasureEvent += ManualMeasureFrame_MeasureEvent;
            layMain.Children.Add(_frmManualMeasure);
            // Centred on the page with a fixed 280 by 420 size, since only the position is
            // proportional.
            AbsoluteLayout.SetLayoutBounds(_frmManualMeasure, new Rectangle(0.5, 0.5, 280, 420));
            AbsoluteLayout.SetLayoutFlags(_frmManualMeasure, AbsoluteLayoutFlags.PositionProportional);
            _frmManualMeasure.NewMeasure();
            _frmManualMeasure.IsVisible = true;
        }

        /// <summary>
        /// Dispatches on the property name, and the first matching branch wins; the last two
        /// branches match with Contains rather than exact names.
        /// </summary>
        private async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //Close the page
            if (e.PropertyName.Equals("NavigateBack")) {
                await Navigation.PopAsync();
            }
            //Open the settings page
            else if (e.PropertyName.Equals("NavigateSettings")) {
                var settingsPage = new UserBioPage(((ViewModels.MeasuresViewModel)BindingContext).Subjectslog);
                await Navigation.PushAsync(settingsPage);
            }
            //Show a new measure frame
            else if (e.PropertyName.Equals("ShowNewManualMeasure")) { 
                ShowManualMeasureFrame();
            }
            //Hide a new measure frame
            else if (e.PropertyName.Equals("HideNewManualMeasure")) {
                _frmManualMeasure.IsVisible = false;
                _frmManualMeasure = null;
                UserDialogs.Instance.HideLoading();
            }
            //Notification that there was a connection problem
            else if (e.PropertyName.Equals("ConnectionError")) {
                // The spinner is hidden before the alert is awaited.
                UserDialogs.Instance.HideLoading();
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(assets.resources.Languages.connection_error);
            }
            //Notification that there was a problem measuring
            else if (e.PropertyName.Equals("MeasuringError"))
            {
                UserDialogs.Instance.Alert(assets.resources.Languages.no_measurements_detected);
            }
            //MEasure detail, navigate to measure detail page
            else if (e.PropertyName.Contains("MeasureDetail_"))
            {
                // This page's OnAppearing hides the spinner again when the user comes back.
                UserDialogs.Instance.ShowLoading();
                var subjectslog = ((ViewModels.MeasuresViewModel)BindingContext).Subjectslog;
                // Substring(14) drops the 14-character prefix "MeasureDetail_", so
                // "MeasureDetail_sleep" opens details for "sleep".
                var measureDetailsPage = new MeasuresDetailsPage(e.PropertyName.Substring(14), subjectslog);
                await Navigation.PushAsync(measureDetailsPage);
            }

            //Team/User config page
            else if (e.PropertyName.Contains("NavigateTeamUserConfig"))
            {
                var userConfigPage = new UserMenuPage(((ViewModels.MeasuresViewModel)BindingContext).Subjectslog);
                await Navigation.PushAsync(userConfigPage);
            }
        }

        /// <summary>
        /// Passes the frame's event args on to the view model unchanged.
        /// </summary>
        private void ManualMeasureFrame_MeasureEvent(object sender, EventArgs e)
        {
            ((ViewModels.MeasuresViewModel)BindingContext).HideNewManualMeasure(e);
        }
    }
}
