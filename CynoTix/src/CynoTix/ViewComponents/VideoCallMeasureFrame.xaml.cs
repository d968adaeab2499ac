/*
 * Shows values from a measure log in this frame's labels. UpdateMeasure picks a label by the log's
 * MeasuresId and writes the log's values into it. Id 54 instead goes through UpdateSleepIcon,
 * which sets a glyph and a colour from thresholds.
 */
using CynoTix.Services;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoCallMeasureFrame : Frame
    {
        public event EventHandler MeasureEvent;

        public VideoCallMeasureFrame()
        {
            InitializeComponent();
        }

        public void UpdateMeasure(BelriTro.Models.MeasuresLog measuresLog)
        {
            // Label changes are queued onto the main thread, so this can be called from any
            // thread. Ids not matched below leave every label as it was.
            Device.BeginInvokeOnMainThread(async () =>
            {
                //check measure
                if (measuresLog.MeasuresId == 54) //sleep hours response 
                {
                    UpdateSleepIcon(measuresLog.Value1);
                }
                if (measuresLog.MeasuresId == 4) //heart rate
                {
                    txtHR.Text = measuresLog.Value1.ToString() ?? "";
                }
                if (measuresLog.MeasuresId == 17) //oximetry
                {
                    txtSat.Text = measuresLog.Value1.ToString() ?? "";
                }
                if (measuresLog.MeasuresId == 5) //BP
                {
                    // Both values are joined with a dash, so Value1 of 120 and Value2 of 80 show
                    // as "120 - 80".
                    txtBP.Text = measuresLog.Value1.ToString() + " - " + measuresLog.Value2.ToString();
                }



            });
        }

        private void UpdateSleepIcon(double value)
        {
            // Zero or negative values keep the previous glyph and colour. For example, 15 is below
            // 24 but at least 12, so the middle branch applies, while 8 falls through to the last
            // branch.
            if (value <= 0)
            {
                return;
            }
            else if (value >= 24)
            {
                txtSleep.Text = "\uf118"; //smile
                txtSleep.TextColor = Color.FromHex("#2ecc71");
            }
            else if (value >= 12)
            {
                txtSleep.Text = "\uf118"; //smile
                txtSleep.TextColor = Color.FromHex("#f39c12");
            }
            else
            {
                txtSleep.Text = "\uf119"; //sad
                txtSleep.TextColor = Color.FromHex("#c0392b");
            }
        }
    }
}
