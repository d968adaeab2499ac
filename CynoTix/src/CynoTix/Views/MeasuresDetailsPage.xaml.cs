/*
 * Shows one measure at a time in a Syncfusion chart, with a second chart used only for blood
 * pressure and a row of ticks that marks the current measure. On construction it binds a
 * MeasuresDetailsViewModel and listens to its PropertyChanged events. It then uses reflection to
 * call a CreateChart method for each configured measure, and each call fills two dictionaries
 * keyed by measure key: one with a series, one with its axis settings. The view model then drives
 * the page by raising property names: a new data source rebinds the matching series and recomputes
 * both axes, a new measure switches the layout, and the navigation and error names push or pop
 * pages or show dialogs. Y-axis limits come from ChartConfig, the data's own extremes and the view
 * model's reference ranges, and X-axis limits come from the chart date and the current range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CynoTix.assets.resources;
using CynoTix.Services.AppConfig;
using CynoTix.ViewModels;
using Acr.UserDialogs;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelriTro.DataSources;
using CynoTix.Services;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasuresDetailsPage : ContentPage
    {
        /// <summary>
        /// One series per measure key, each added once by a CreateChart method and reused
        /// afterwards: the data-source methods set its ItemsSource and re-add it to a chart.
        /// Callers check ContainsKey first and return early when the current measure has no series.
        /// </summary>
        private readonly Dictionary<string, CartesianSeries> _chartsSeries = new Dictionary<string, CartesianSeries>();
        /// <summary>
        /// Y-axis settings per measure key, added next to each series. SetChartYInterval indexes
        /// this by the data source's MeasureKey without a check, so a data source whose key has no
        /// entry throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, ChartConfig> _chartsConfigs = new Dictionary<string, ChartConfig>();

        public MeasuresDetailsPage(string startMeasurePage, IxreLio.Models.Subjectslog subjectslog)
        {
            InitializeComponent();
            this.BindingContext = new MeasuresDetailsViewModel(startMeasurePage, subjectslog);
            ((MeasuresDetailsViewModel)BindingContext).PropertyChanged += OnPropertyChanged;
            // CreateChartsSf is async void, so it runs synchronously up to its first await. All
            // series and ticks therefore exist when the constructor returns, while loading range
            // values, selecting the current measure and SetChartsReady finish later.
            CreateChartsSf();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((MeasuresDetailsViewModel)BindingContext).OnAppearing();
            UserDialogs.Instance.HideLoading();
            // Reset on each appearance, and again on every ChartDate change, so the picker cannot
            // select a date later than the current moment.
            DtpChartDate.MaximumDate = DateTime.Now;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((MeasuresDetailsViewModel)BindingContext).OnDisappearing();
        }

        private async void CreateChartsSf()
        {
            var type = GetType();
            foreach (MeasureConfig measureConfig in Globals.AppConfig.Measures.Values)
            {
                // Type.GetMethod with only a name finds public methods, which is why the
                // CreateChart methods are public. A prefix with no matching method creates no
                // series, and the ContainsKey guards later skip that measure.
                var mi = type.GetMethod("CreateChart" + measureConfig.Prefix);
                if (mi != null)
                {
                    // The invoked methods use Dictionary.Add, so a prefix listed twice, or one
                    // whose key another method already added, throws ArgumentException.
                    mi.Invoke(this, new object[] { });
                }
            }

            // Ticks are built from the same Measures.Values enumeration as the loop above, one per
            // measure, so a tick's position can be compared with CurrentMeasureIndex.
            CreateMeasuresTicks();
            UserDialogs.Instance.HideLoading();
            // Range values are loaded before the charts are marked ready. If RangeValues is still
            // null when a data source is shown, the Y axis is sized without reference bands.
            await ((MeasuresDetailsViewModel)BindingContext).InitRangeValues();
            SetCurrentMeasure();
            ((MeasuresDetailsViewModel)BindingContext).SetChartsReady();
        }
        /// <summary>
        /// Gives the tick at position CurrentMeasureIndex the highlight colour and every other tick
        /// the neutral colour. An index outside the tick count leaves all ticks neutral.
        /// </summary>
        private void SelectCurrentMeasureTick()
        {
            var count = 0;
            var selected = ((MeasuresDetailsViewModel)BindingContext).CurrentMeasureIndex;

            foreach (var o in StkMeasureTicksContainer.Children)
            {
                
                if (count == selected)
                {
                    o.BackgroundColor = Color.FromHex("#FF7043");
                }
                else
                {
                    o.BackgroundColor = Color.FromHex("#999999");
                }

                count++;
            }
        }

        private void CreateMeasuresTicks()
        {
            // Cleared first, so calling this again rebuilds the row instead of appending a second
            // set of ticks.
            StkMeasureTicksContainer.Children.Clear();

            foreach (MeasureConfig measureConfig in Globals.AppConfig.Measures.Values)
            {
                var item = new BoxView()
                {
                    HeightRequest = 1,
                    WidthRequest = 18
                };

                StkMeasureTicksContainer.Children.Add(item);
            }
        }

        /// <summary>
        /// Updates the title and switches between the single-chart and two-chart layouts. No series
        /// is registered under "bloodpressure", so that measure is checked through the systolic
        /// series. When a guard returns early, the title has already changed, but the ticks and
        /// layout keep the previous measure's state.
        /// </summary>
        private void SetCurrentMeasure()
        {
            var currentMeasure = ((MeasuresDetailsViewModel)BindingContext).CurrentMeasure;
            LblTitle.Text = string.IsNullOrEmpty(currentMeasure.Name) ? "" : currentMeasure.Name.ToUpper();

            // Blood pressure shows systolic values on SfChart and diastolic values on SfChart2,
            // with the two small value grids in place of the single one.
            if (currentMeasure.Key == "bloodpressure")
            {
                if (!_chartsSeries.ContainsKey("systolicpressure")) { return; }
                SelectCurrentMeasureTick();
                grdLastValues.IsVisible = false;
                grdLastValuesSmall.IsVisible = true;
                grdLastValuesSmall2.IsVisible = true;
                SfChart2.IsVisible = true;
                grdLastValues.IsVisible = false;
            }
            else
            {
                if (!_chartsSeries.ContainsKey(currentMeasure.Key)) { return; }

                SelectCurrentMeasureTick();
                grdLastValues.IsVisible = true;
                grdLastValuesSmall.IsVisible = false;
                grdLastValuesSmall2.IsVisible = false;
                SfChart2.IsVisible = false;
                grdLastValues.IsVisible = true;
            }
        }

        /// <summary>
        /// Puts the view model's CurrentDataSource into the main chart. The guards match
        /// SetCurrentMeasure, so a measure without a registered series leaves the chart unchanged.
        /// </summary>
        private void SetCurrentDataSource()
        {

            var currentMeasure = ((MeasuresDetailsViewModel)BindingContext).CurrentMeasure;
            if (currentMeasure.Key == "bloodpressure" && !_chartsSeries.ContainsKey("systolicpressure"))
            {
                return;
            }
            if (currentMeasure.Key != "bloodpressure" && !_chartsSeries.ContainsKey(currentMeasure.Key))
            {
                return;
            }

            MeasuresLogsDataSource currentDataSource = ((MeasuresDetailsViewModel)BindingContext).CurrentDataSource;

            // Cleared so the chart holds exactly one series. The series objects are shared across
            // calls and keep their settings.
            SfChart.Series.Clear();

            // For blood pressure, the main chart shows the systolic series.
            string measureKey = currentMeasure.Key == "bloodpressure" ? "systolicpressure" : currentMeasure.Key;
            _chartsSeries[measureKey].ItemsSource = currentDataSource.DataSource;

            // Heart rate columns are coloured one by one from CurrentDataSourceColors through a
            // custom palette, which is skipped when there is no data. The palette stays on the
            // shared series afterwards.
            if (measureKey == "heartrate" && currentDataSource.DataSource.Count > 0)
            {
                var colors = ((MeasuresDetailsViewModel)BindingContext).CurrentDataSourceColors;
                _chartsSeries[measureKey].ColorModel = new ChartColorModel()
                {
                    Palette = ChartColorPalette.Custom,
                    CustomBrushes = colors
                };


            }
            SfChart.Series.Add(_chartsSeries[measureKey]);
            // Within this class, the X axes of both charts are recomputed only here.
            UpdateChartsXInterval();
            SetChartYInterval(currentDataSource, SfChart);
        }

        /// <summary>
        /// Puts CurrentDataSource2 into SfChart2 through the diastolic series. The X axis is not
        /// recomputed here; it relies on SetCurrentDataSource, which sets both charts' X axes.
        /// </summary>
        private void SetCurrentDataSource2()
        {

            var currentMeasure = ((MeasuresDetailsViewModel)BindingContext).CurrentMeasure;
            if (currentMeasure.Key == "bloodpressure" && !_chartsSeries.ContainsKey("systolicpressure"))
            {
                return;
            }
            if (currentMeasure.Key != "bloodpressure" && !_chartsSeries.ContainsKey(currentMeasure.Key))
            {
                return;
            }

            MeasuresLogsDataSource currentDataSource = ((MeasuresDetailsViewModel)BindingContext).CurrentDataSource2;

            SfChart2.Series.Clear();

            string measureKey = "diastolicpressure";
            _chartsSeries[measureKey].ItemsSource = currentDataSource.DataSource;
            SfChart2.Series.Add(_chartsSeries[measureKey]);
            SetChartYInterval(currentDataSource, SfChart2);
        }
        #region Charts
        /// <summary>
        /// Each CreateChart method is matched by the suffix after "CreateChart" to a measure
        /// Prefix, and registers a series binding TimeStampId to X and Value1 to Y. MarginValue 10
        /// snaps the Y limits to multiples of 10 with one extra step of padding on each side.
        /// </summary>
        public void CreateChartHR()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            };

            _chartsSeries.Add("heartrate", series);
            _chartsConfigs.Add("heartrate", new ChartConfig() { MarginValue = 10 });
        }
        public void CreateChartHRV()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            };

            _chartsSeries.Add("hrv", series);
            _chartsConfigs.Add("hrv", new ChartConfig() { MarginValue = 10 });
        }
        public void CreateChartCal()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            };

            _chartsSeries.Add("calories", series);
            _chartsConfigs.Add("calories", new ChartConfig() { MarginValue = 20 });
        }
        /// <summary>
        /// The BP prefix registers two keys, systolic and diastolic, which together make up the
        /// blood pressure view.
        /// </summary>
        public void CreateChartBP()
        {
            CreateChartSBP();
            CreateChartDBP();
        }

        public void CreateChartSBP()
        {
            var lineSeries = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1",
                DataMarker = new ChartDataMarker()
                {
                    ShowLabel = false,
                    ShowMarker = true,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 5,
                    MarkerHeight = 5

                }
            };

            _chartsSeries.Add("systolicpressure", lineSeries);
            _chartsConfigs.Add("systolicpressure", new ChartConfig() { MarginValue = 5 });
        }

        public void CreateChartDBP()
        {
            var lineSeries = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1",
                DataMarker = new ChartDataMarker()
                {
                    ShowLabel = false,
                    ShowMarker = true,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 5,
                    MarkerHeight = 5

                }
            };

            _chartsSeries.Add("diastolicpressure", lineSeries);
            _chartsConfigs.Add("diastolicpressure", new ChartConfig() { MarginValue = 5 });
        }


        public void CreateChartTemp()
        {
            var series = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1",
                DataMarker = new ChartDataMarker()
                {
                    ShowLabel = false,
                    ShowMarker = true,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 5,
                    MarkerHeight = 5

                }
            };

            _chartsSeries.Add("temperature", series);
            _chartsConfigs.Add("temperature", new ChartConfig() { MarginValue = 1 });
        }
        public void CreateChartSat()
        {
            var series = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1",
                DataMarker = new ChartDataMarker()
                {
                    ShowLabel = false,
                    ShowMarker = true,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 5,
                    MarkerHeight = 5

                }
            };

            _chartsSeries.Add("saturation", series);
            // Only a maximum and no margin: the Y top is fixed at 100 unless a reference upper
            // bound is higher, and the bottom comes from the data without rounding.
            _chartsConfigs.Add("saturation", new ChartConfig() { MaxValue = 100 });
        }
        public void CreateChartHydr()
        {
            var series = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1",
                DataMarker = new ChartDataMarker()
                {
                    ShowLabel = false,
                    ShowMarker = true,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 5,
                    MarkerHeight = 5

                }
            };

            _chartsSeries.Add("hydration", series);
            _chartsConfigs.Add("hydration", new ChartConfig() { MarginValue = 5 });
        }
        public void CreateChartSleep()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            };

            _chartsSeries.Add("sleep", series);
            // Fixed 0 to 10 bounds with no rounding. A reference range can still widen the top,
            // and because the minimum is 0 it is replaced by the range's lower bound.
            _chartsConfigs.Add("sleep", new ChartConfig() { MinValue = 0, MaxValue = 10 });
        }
        public void CreateChartSteps()
        {
            var series = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1",
                DataMarker = new ChartDataMarker()
                {
                    ShowLabel = false,
                    ShowMarker = true,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 5,
                    MarkerHeight = 5

                }
            };

            _chartsSeries.Add("steps", series);
            // MarginValue -1 makes SetChartYInterval use the power-of-ten scaling instead of
            // min/max rounding.
            _chartsConfigs.Add("steps", new ChartConfig() { MarginValue = -1 });
        }
        public void CreateChartGlyc()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            };

            _chartsSeries.Add("glycemia", series);
            _chartsConfigs.Add("glycemia", new ChartConfig() { MarginValue = 5 });
        }
        public void CreateChartApnee()
        {
            var series = new ColumnSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            };

            _chartsSeries.Add("apnee", series);
            // Fixed 0 to 40 bounds. As with sleep, a reference range replaces the 0 minimum and
            // can raise the maximum.
            _chartsConfigs.Add("apnee", new ChartConfig() { MinValue = 0, MaxValue = 40 });
        }
        public void CreateChartDist()
        {
            var series = new LineSeries
            {
                XBindingPath = "TimeStampId",
                YBindingPath = "Value1"
            }; 

            // Distance also uses the -1 progressive scaling, drawn as a line without markers.
            _chartsSeries.Add("distance", series);
            _chartsConfigs.Add("distance", new ChartConfig() { MarginValue = -1 });
        }
        #endregion
        #region

        /// <summary>
        /// Chooses the Y scaling for a chart from the config of the data source's measure. A null
        /// data source or chart leaves the axis unchanged.
        /// </summary>
        private void SetChartYInterval(MeasuresLogsDataSource dataSource, SfChart sfChart)
        {
            if (dataSource == null) { return; }

            if (sfChart == null) { return; }

            var measureConfig = _chartsConfigs[dataSource.MeasureKey];

            if (measureConfig.MarginValue == -1)
            {
                SetChartYProgressiveInterval(dataSource, sfChart);
                return;
            }

            SetChartYMaxMinInterval(dataSource, sfChart, measureConfig);
        }

        /// <summary>
        /// Sets Y limits from config bounds or data extremes, widens them to include the reference
        /// range, and snaps them to the margin. Example for heart rate with data 72 to 95 and range
        /// [60, 100]: the min 72 is above 60, so it becomes 60, and the max 95 is below 100, so it
        /// becomes 100. With margin 10 the result is min 60-0-10 = 50, max 100+10+10 = 120,
        /// interval 14.
        /// </summary>
        private void SetChartYMaxMinInterval(MeasuresLogsDataSource dataSource, SfChart sfChart, ChartConfig chartConfig)
        {

            // Configuracao Eixo Y
            var yAxis = sfChart.SecondaryAxis as NumericalAxis;
            // Strip lines from the previously shown measure are removed before new ones are added.
            yAxis.StripLines.Clear();
            var minValue = chartConfig.MinValue.HasValue ? chartConfig.MinValue.Value : dataSource.MinValue;
            var maxValue = chartConfig.MaxValue.HasValue ? chartConfig.MaxValue.Value : dataSource.MaxValue;


            double[] measurementRange = null;
            if (((MeasuresDetailsViewModel)BindingContext).RangeValues != null)
            {
                // Index 0 is the lower reference bound and index 1 the upper, as used below.
                measurementRange = ((MeasuresDetailsViewModel)BindingContext).RangeValues[dataSource.MeasureKey];
            }


            if (measurementRange != null)
            {
                // A minimum of 0 is treated as unset and always replaced by the range's lower
                // bound.
                if (minValue == 0 || minValue > measurementRange[0])
                {
                    minValue = measurementRange[0];
                }

                if (maxValue < measurementRange[1])
                {
                    maxValue = measurementRange[1];
                }
            }


            // Rounding always adds one full margin beyond the next multiple. With margin 5, min
            // 63.7 floors to 63, minus 3, minus 5, giving 55. Max 87.2 floors to 87, plus 3, plus
            // 5, giving 95. A max already on a multiple, such as 90, becomes 90+5+5 = 100.
            if (chartConfig.MarginValue.HasValue)
            {
                // Ajusta para fazer valores redondos
                minValue = (int)Math.Floor(minValue) - ((int)Math.Floor(minValue) % chartConfig.MarginValue.Value) -
                           chartConfig.MarginValue.Value;
                maxValue = (int)Math.Floor(maxValue) + (chartConfig.MarginValue.Value - ((int)Math.Floor(maxValue) % chartConfig.MarginValue.Value)) +
                           chartConfig.MarginValue.Value;
            }

            // Keeps the axis non-negative and gives it a top of at least 1, even when the data is
            // empty or all zero.
            minValue = Math.Max(0, minValue);
            maxValue = Math.Max(1, maxValue);

            // Configura eixo 
            yAxis.Minimum = minValue;
            yAxis.Maximum = maxValue;
            yAxis.Interval = (maxValue - minValue) / 5;

            // Value units per unit of chart height. Scaling the strip width by this keeps each
            // reference band about two height units thick whatever the axis span.
            var zoom = ((maxValue - minValue) / sfChart.Height);

            if (measurementRange != null)
            {
                // A bound of 0 or below draws no band.
                if (measurementRange[0] > 0)
                {
                    yAxis.StripLines.Add(new NumericalStripLine()
                    {
                        Start = measurementRange[0],
                        Width = 2 * zoom,

                        FillColor = Color.Red
                    });
                }
                if (measurementRange[1] > 0)
                {
                    yAxis.StripLines.Add(new NumericalStripLine()
                    {
                        Start = measurementRange[1],
                        Width = 2 * zoom,

                        FillColor = Color.Red
                    });
                }
            }
        }

        private void SetChartYProgressiveInterval(MeasuresLogsDataSource dataSource, SfChart sfChart)
        {
            // Configuracao Eixo Y
            var yAxis = sfChart.SecondaryAxis as NumericalAxis;
            // The maximum is rounded up to a power of ten. Example: a maximum of 2400 gives log10
            // ≈ 3.38, ceiling 4, so the round value is 10000. Since 2400 < 3300, it is halved to
            // 5000, which leaves 1000 per gridline. A maximum of 0 or less is treated as 1 for the
            // logarithm, so the axis keeps a non-zero span.
            var log10 = (int)Math.Ceiling(Math.Log10(dataSource.MaxValue > 0 ? dataSource.MaxValue : 1));
            var roundValue = Math.Pow(10, log10);

            if (dataSource.MaxValue < (0.33 * roundValue))
            {
                roundValue /= 2;
            }
            // The axis always starts at 0, with five equal steps up to the rounded maximum.
            yAxis.Minimum = 0;
            yAxis.Maximum = roundValue;
            yAxis.Interval = roundValue / 5;
        }

        /// <summary>
        /// Sets one shared date window on both charts from ChartDate and CurrentRange.
        /// </summary>
        private void UpdateChartsXInterval()
        {
            if (BindingContext == null || SfChart == null) { return; }

            var chartDate = ((MeasuresDetailsViewModel)BindingContext).ChartDate;
            // Midnight after the chosen day. For a chart date at 14:30 on day D, startDate is
            // 00:00 on D+1, so the day range covers all of D.
            var startDate = new DateTime(chartDate.Year, chartDate.Month, chartDate.Day, 0, 0, 0).AddDays(1);

            // Configurações para exibição do grafico nos detalhes das medições
            int rangeInterval;
            string rangeIntervalType;
            DateTime rangeStartTime;
            DateTime rangeEndTime;
            int labelRotation;

            // Day shows hourly labels over the chosen day. Week shows one label per day over the
            // seven days ending with it. Month starts one calendar month earlier, labels every
            // second day, and rotates the labels to fit.
            switch (((MeasuresDetailsViewModel)BindingContext).CurrentRange)
            {
                case "day":
                    rangeInterval = 1;
                    rangeIntervalType = "HH";
                    rangeStartTime = startDate.AddDays(-1);
                    rangeEndTime = startDate;
                    labelRotation = 0;
                    break;
                case "week":
                    rangeStartTime = startDate.AddDays(-7);
                    rangeEndTime = startDate;
                    rangeInterval = 24;
                    rangeIntervalType = "ddd dd";
                    labelRotation = 0;
                    break;
                case "month":
                    rangeStartTime = startDate.AddMonths(-1);
                    rangeEndTime = startDate;
                    rangeInterval = 48;
                    rangeIntervalType = "ddd dd";
                    labelRotation = -50;
                    break;
                // Any other range value gives a zero-width window at startDate.
                default:
                    rangeStartTime = startDate;
                    rangeEndTime = startDate;
                    rangeInterval = 24;
                    rangeIntervalType = "ddd dd";
                    labelRotation = 0;
                    break;
            }

            // Configuracoes Gerais
            var unicPrimaryAxis = SfChart.PrimaryAxis as DateTimeAxis;
            var unic2PrimaryAxis = SfChart2.PrimaryAxis as DateTimeAxis;

            // Both charts get the same window, so systolic and diastolic points line up in time.
            SetChartDateAxis(unicPrimaryAxis, rangeInterval, rangeIntervalType, rangeStartTime, rangeEndTime, labelRotation);
            SetChartDateAxis(unic2PrimaryAxis, rangeInterval, rangeIntervalType, rangeStartTime, rangeEndTime, labelRotation);
        }

        /// <summary>
        /// IntervalType is always Hours, so rangeInterval counts hours: 1 gives hourly labels, 24
        /// daily and 48 every second day.
        /// </summary>
        private void SetChartDateAxis(Syncfusion.SfChart.XForms.DateTimeAxis primaryAxis, int rangeInterval, string labelFormat, DateTime startTime, DateTime endTime, int labelRotation)
        {
            primaryAxis.Minimum = startTime;
            primaryAxis.Maximum = endTime;
            primaryAxis.Interval = rangeInterval;
            primaryAxis.IntervalType = DateTimeIntervalType.Hours;
            primaryAxis.LabelStyle.LabelFormat = labelFormat;
            primaryAxis.LabelRotationAngle = labelRotation;
        }
        #endregion

        #region TickEventsActions

        private void CmdChooseChartDate_Clicked(object sender, EventArgs e)
        {
            // Focusing the hidden date picker opens its platform dialog.
            DtpChartDate.Focus();
        }

        /// <summary>
        /// The selected date is not passed here; the command runs with a null parameter.
        /// </summary>
        private void DtpChartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            ((MeasuresDetailsViewModel)BindingContext).ChartDateCommand.Execute(null);
        }

        #endregion

        #region Property changed actions
        /// <summary>
        /// Dispatches on the name of the view model property that changed; each handled name
        /// returns right away, and unhandled names are ignored. As an async void handler, it
        /// returns to the view model at its first await.
        /// </summary>
        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ChartDate"))
            {
                DtpChartDate.MaximumDate = DateTime.Now;
                return;
            }

            if (e.PropertyName.Equals("CurrentMeasure"))
            {
                SetCurrentMeasure();
                return;
            }

            if (e.PropertyName.Equals("NavigateMeasureMonitor"))
            {
                MeasuresMonitorPage monitorPage = new MeasuresMonitorPage(((MeasuresDetailsViewModel)BindingContext).CurrentMeasure,((MeasuresDetailsViewModel)BindingContext).Subjectslog);

                // The monitor is started only after the page has been pushed, through the pushed
                // page's view model, which must be a MeasuresMonitorViewModel or the cast throws
                // InvalidCastException.
                await Navigation.PushAsync(monitorPage);
                await ((MeasuresMonitorViewModel)monitorPage.BindingContext).StartMonitor();
                return;
            }

            if (e.PropertyName.Equals("NavigateBack"))
            {
                await Navigation.PopAsync();
                return;
            }

            if (e.PropertyName.Equals("CurrentDataSource"))
            {
                SetCurrentDataSource();

                return;
            }
            if (e.PropertyName.Equals("CurrentDataSource2"))
            {
                SetCurrentDataSource2();

                return;
            }

            if (e.PropertyName.Equals("CurrentRawDataSource"))
            {
                ((MeasuresDetailsViewModel)BindingContext).BlockUI = false;
                return;
            }

            if (e.PropertyName.Equals("CurrentRawDataSource2"))
            {
                // Recognised and deliberately ignored.
                return;
            }

            if (e.PropertyName.Equals("ConnectionError"))
            {
                // The loading indicator is hidden first so the alert is not left under it.
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(Languages.connection_error);
                return;
            }

            if (e.PropertyName.Equals("MeasuringError"))
            {
                // Not awaited, so the handler returns while the alert is still shown.
                UserDialogs.Instance.Alert(Languages.no_measurements_detected);
                return;
            }
        }
        #endregion
    }
}
