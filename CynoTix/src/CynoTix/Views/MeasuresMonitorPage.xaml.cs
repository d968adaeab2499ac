/*
 * Code-behind for a page that monitors one measure on two history charts whose view model comes
 * from the XAML binding context. The constructor hands the measure config and subject log to that
 * view model and keeps the screen awake. OnPropertyChanged reacts to view-model notifications by
 * name: it either leaves the page or rescales one chart's vertical axis when a minimum or maximum
 * changes. Rescaling also redraws thin red strip lines at the measure's range values; for blood
 * pressure the first chart uses the systolic range and the second the diastolic range.
 */
using System;
using System.ComponentModel;
using CynoTix.Services.AppConfig;
using CynoTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using IxreLio.Models;
using Xamarin.Essentials;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasuresMonitorPage : ContentPage
    {

        public MeasuresMonitorPage(MeasureConfig measureConfig, Subjectslog subjectslog)
        {
            InitializeComponent();
            // Stays on until the NavigateBack notification turns it off.
            DeviceDisplay.KeepScreenOn = true;
            ((MeasuresMonitorViewModel)BindingContext).Init(measureConfig, subjectslog);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            UserDialogs.Instance.HideLoading();
        }

        private void SetChartYMaxMinInterval(Syncfusion.SfChart.XForms.SfChart chart, double? minValue, double? maxValue, string measureConfigKey)
        {
            var numericalAxis = chart.SecondaryAxis as Syncfusion.SfChart.XForms.NumericalAxis;
            // Clearing first keeps strip lines from piling up across repeated rescales.
            numericalAxis.StripLines.Clear();

            double interval = 5;
            double min, max;
            if (minValue != null)
            {
                // Rounds down to a multiple of 5, then adds one step of margin: 37.6 gives 37 - 2
                // - 5 = 30.
                min = (int)Math.Floor(minValue.Value) - ((int)Math.Floor(minValue.Value) % interval) - interval;
            }
            else
            {
                // A maximum-only update keeps the current axis minimum, or 0 if none is set.
                min = (numericalAxis.Minimum == null ? 0 : numericalAxis.Minimum.Value);
            }
            if (maxValue != null)
            {
                // Rounds up to the next multiple of 5 plus a step: 37.6 gives 37 + 3 + 5 = 45,
                // while an exact 40 gives 50.
                max = (int)Math.Floor(maxValue.Value) + (interval - ((int)Math.Floor(maxValue.Value) % interval)) + interval;
            }
            else
            {
                max = (numericalAxis.Maximum == null ? interval : numericalAxis.Maximum.Value);
            }

            // Clamps the minimum at 0 and keeps the maximum at least one step above it, so the
            // axis never collapses.
            min = Math.Max(0, min);
            max = Math.Max(min + interval, max);

            numericalAxis.Minimum = min;
            numericalAxis.Maximum = max;
            // Always splits the axis into five labelled intervals.
            numericalAxis.Interval = (max - min) / 5;

            // Axis units per unit of chart height, so a width of 2 * pixelsValue draws a line
            // about two units thick.
            var pixelsValue = (max - min) / this.HistoricChart.Height;
            // Looks up the range by key; with no RangeValues, no strip lines are drawn.
            var rangeValue = ((MeasuresMonitorViewModel)BindingContext).RangeValues == null ? null : ((MeasuresMonitorViewModel)BindingContext).RangeValues[measureConfigKey];

            if (rangeValue != null)
            {
                // A non-positive range entry draws no line.
                if (rangeValue[0] > 0)
                {
                    numericalAxis.StripLines.Add(new Syncfusion.SfChart.XForms.NumericalStripLine()
                    {
                        Start = rangeValue[0],
                        Width = 2 * pixelsValue,
                        FillColor = Color.Red
                    });
                }
                if (rangeValue[1] > 0)
                {
                    numericalAxis.StripLines.Add(new Syncfusion.SfChart.XForms.NumericalStripLine()
                    {
                        Start = rangeValue[1],
                        Width = 2 * pixelsValue,
                        FillColor = Color.Red
                    });
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NavigateBack"))
            {
                DeviceDisplay.KeepScreenOn = false;
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("MeasureMinimum"))
            {
                var measureConfig = ((MeasuresMonitorViewModel)BindingContext).MeasureConfig;
                // Minimum updates pass only the new minimum, so the existing maximum is kept;
                // blood pressure maps to its systolic range.
                SetChartYMaxMinInterval(this.HistoricChart, ((MeasuresMonitorViewModel)BindingContext).MeasureMinimum.Value1, null, measureConfig.Key == "bloodpressure" ? "systolicpressure" : measureConfig.Key);
            }
            else if (e.PropertyName.Equals("MeasureMaximum"))
            {
                var measureConfig = ((MeasuresMonitorViewModel)BindingContext).MeasureConfig;
                SetChartYMaxMinInterval(this.HistoricChart, null, ((MeasuresMonitorViewModel)BindingContext).MeasureMaximum.Value1, measureConfig.Key == "bloodpressure" ? "systolicpressure" : measureConfig.Key);
            }
            else if (e.PropertyName.Equals("Measure2Minimum"))
            {
                var measureConfig = ((MeasuresMonitorViewModel)BindingContext).MeasureConfig;
                // The second chart reads Value2, and blood pressure uses its diastolic range.
                SetChartYMaxMinInterval(this.HistoricChart2, ((MeasuresMonitorViewModel)BindingContext).Measure2Minimum.Value2, null, measureConfig.Key == "bloodpressure" ? "diastolicpressure" : measureConfig.Key);
            }
            else if (e.PropertyName.Equals("Measure2Maximum"))
            {
                var measureConfig = ((MeasuresMonitorViewModel)BindingContext).MeasureConfig;
                SetChartYMaxMinInterval(this.HistoricChart2, null, ((MeasuresMonitorViewModel)BindingContext).Measure2Maximum.Value2, measureConfig.Key == "bloodpressure" ? "diastolicpressure" : measureConfig.Key);
            }
        }
    }
}
