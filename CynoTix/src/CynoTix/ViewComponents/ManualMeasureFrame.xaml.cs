/*
 * Hosts a manual measurement form, hands the subject log to its view model, and relays save and
 * back-navigation changes to listeners through MeasureEvent.
 */
using System;
using System.ComponentModel;
using CynoTix.ViewModels;
using IxreLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualMeasureFrame : Frame
    {
        public event EventHandler MeasureEvent;

        public ManualMeasureFrame(Subjectslog subjectslog)
        {
            // The cast below relies on the loaded XAML setting a ManualMeasureViewModel as
            // BindingContext; any other type throws InvalidCastException.
            InitializeComponent();
            ((ManualMeasureViewModel)BindingContext).Subjectslog = subjectslog;
        }

        private void CreateMeasuresInputs()
        {
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Passes on the original event arguments, so listeners read PropertyName to tell a
                // save from a back navigation.
                case "Saved":
                case "NavigateBack":
                    MeasureEvent?.Invoke(this, e);
                    break;
                case "Measures":
                    CreateMeasuresInputs();
                    break;
            }
        }

        internal void NewMeasure()
        {
            ((ManualMeasureViewModel)BindingContext).NewMeasure();
        }
    }
}
