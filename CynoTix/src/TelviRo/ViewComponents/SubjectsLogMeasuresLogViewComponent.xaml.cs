/*
 * A Xamarin.Forms view that shows one subject's latest readings on a card. The constructor fills
 * in name, age, gender and icon colours and shows the link as down. After that, UpdateData sets a
 * new heart-rate limit, passes each recent reading to UpdateMeasure, and then sets the connection
 * icon. UpdateMeasure picks the labels to change by the reading's MeasuresId, and turns an icon to
 * the danger colour when the reading is flagged OverRange. Two helpers map battery levels to icons
 * and heart-rate percentages to colours.
 */
using System;
using BelriTro.Models;
using IxreLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviRo.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectsLogMeasuresLogViewComponent : ContentView
    {
        /// <summary>
        /// Resource key for the normal icon colour, bound with SetDynamicResource so icons follow
        /// the app's resources at run time; UpdateMeasure sets it back when a reading is no longer
        /// over range.
        /// </summary>
        string _labelTextColor = "TertiaryTextColor";

        Subjectslog _subjectslog { get; set; }
        public Subjectslog Subjectslog { get { return _subjectslog; } }

        MeasuresLimits _hrLimit { get; set; }

        public bool IsOverRange { get; set; }
        public SubjectsLogMeasuresLogViewComponent(Subjectslog subjectslog)
        {
            InitializeComponent();
            _subjectslog = subjectslog;
            InitSubjectslog();
        }

        public void InitSubjectslog()
        {
            // Shows the name with the decimal age in brackets, for example "Name (34.5)".
            LblFullname.Text = _subjectslog.FullName + " (" + _subjectslog.GetAgeInDecimal().ToString() + ")";
            // Only the exact value "M" picks the first glyph and colour; any other value, null
            // included, gets the second.
            lblGender.Text = _subjectslog.Gender == "M" ? "\uF222" : "\uF221";
            lblGender.TextColor = Color.FromHex(_subjectslog.Gender == "M" ? "#3498DB" : "#9B59B6");
            // The card starts out showing the link as down until UpdateData reports the real
            // SignalR state.
            UpdateConnection(false);


            LblBPIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
            LblCalIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
            LblHRIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
            LblHydrIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
            LblPercIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
            LblSatIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
            LblTempIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);

        }

        public void UpdateData(SubjectslogWithLastMeasures subjectslogWithLastMeasures)
        {
            // The limit is stored before the loop so that heart-rate readings in this same batch
            // are scaled by the new limit; a null limit leaves the percentage label as it was.
            _hrLimit = subjectslogWithLastMeasures.HRLimit;
            foreach (var measure in subjectslogWithLastMeasures.LastMeasures)
            {
                UpdateMeasure(measure);
            }

            UpdateConnection(subjectslogWithLastMeasures.SignalRConnected);
        }

        public void UpdateConnection(bool signalRConnected)
        {
            LblIcoConnection.Text = signalRConnected ? "\uE35C" : "\uE137";
            LblIcoConnection.SetDynamicResource(Label.TextColorProperty, signalRConnected ? "SuccessColor" : "DangerColor");
        }

        public void UpdateMeasure(BelriTro.Models.MeasuresLog measuresLog)
        {
            switch (measuresLog.MeasuresId)
            {
                case 4: // BPM
                    {
                        LblHeartRate.Text = measuresLog.Value1.ToString();
                        if (measuresLog.OverRange)
                        {
                            LblHRIco.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                        }
                        else
                        {
                            LblHRIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
                        }

                        if(_hrLimit != null)
                        {
                            // Reading as a percentage of the maximum, rounded: a value of 150
                            // against a maximum of 200 gives 75, which falls in the band up to 80
                            // in GetHeartRateRangeColor.
                            var hrRate = Math.Round((measuresLog.Value1 / _hrLimit.MaxValue) * 100);
                            LblHRLevel.Text = hrRate.ToString();
                            LblPercIco.TextColor = GetHeartRateRangeColor(hrRate);
                        }

                        Random r = new Random();

                        // Not taken from measuresLog: 140 plus a random fraction of 40 is floored
                        // and divided by 10, giving 14.0 to 17.9 in steps of 0.1. A new value is
                        // drawn on every heart-rate update.
                        LblHydration.Text = (Math.Floor(140 + r.NextDouble() * 40) / 10).ToString();
                    }
                    break;
                case 2: // Cal
                    LblConsumedCalories.Text = measuresLog.Value1.ToString();
                    break;
                case 5: // Blood pressure
                    LblBodyPressure.Text = measuresLog.Value1.ToString() + "-" + measuresLog.Value2.ToString();
                    if (measuresLog.OverRange)
                    {
                        LblBPIco.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                    }
                    else
                    {
                        LblBPIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
                    }
                    break;
                case 12: // Temperature
                    LblTemperature.Text = measuresLog.Value1.ToString("0.0");
                    if (measuresLog.OverRange)
                    {
                        LblTempIco.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                    }
                    else
                    {
                        LblTempIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
                    }
                    break;
                case 17: // Saturation
                    LblSaturation.Text = measuresLog.Value1.ToString("0");
                    if (measuresLog.OverRange)
                    {
                        LblSatIco.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                    }
                    else
                    {
                        LblSatIco.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
                    }
                    break;
                case 6: // Battery
                    IcoBattery.Text = GetBatteryIcon(measuresLog.Value1);
                    // Levels below 2, such as 0, 1 or 1.5, get the danger colour; the icon itself
                    // comes from an exact match in GetBatteryIcon.
                    if(measuresLog.Value1 < 2)
                    {
                        IcoBattery.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                    }
                    else
                    {
                        IcoBattery.SetDynamicResource(Label.TextColorProperty, _labelTextColor);
                    }
                    break;
                // Id 3 is ignored on purpose, and any id not listed also falls through and leaves
                // the card unchanged.
                case 3:
                    break;
            }
        }

        string GetBatteryIcon(double batteryLevel)
        {
            // Only exact whole values 0 to 4 match a case. Anything else, such as 2.5 or 5,
            // returns the fallback glyph.
            switch(batteryLevel)
            {
                case 0d: return "\uE0B0";
                case 1d: return "\uF243";
                case 2d: return "\uF242";
                case 3d: return "\uF241";
                case 4d: return "\uF240";
            }
            return "\uF059";
        }

        Color GetHeartRateRangeColor(double hrRate)
        {
            // Upper bounds are inclusive and checked in rising order: 50 takes the first colour,
            // 50.5 the second, and anything above 90 takes the last.
            return Color.FromHex(hrRate <= 50 ? "C5C5C5" : 
                hrRate <= 60 ? "24A1F3" : 
                hrRate <= 70 ? "114AAF" : 
                hrRate <= 80 ? "19D43B" : 
                hrRate <= 90 ? "FFA300" : "F64C3D");
        }
    }
}
