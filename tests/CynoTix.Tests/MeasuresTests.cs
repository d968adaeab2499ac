using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelriTro.Models;
using CynoTix.Host;
using CynoTix.ViewComponents;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Measures as the demo user of contract DEMO2026, and the rules they rest on.</summary>
    public class MeasuresTests : PhoneTest
    {
        /// <summary>
        /// The demo user's Id2, which keys readings and limits; notes and the profile use the
        /// subject's other Id.
        /// </summary>
        internal const string DemoId2 = "6f1c2a34-5b6d-4e7f-8a9b-0c1d2e3f4a5b";

        /// <summary>These tests count the readings they make: the seed's calorie readings are left out.</summary>
        public MeasuresTests() => Cloud.Store.List("measuresLogs").Clear();

        /// <summary>The demo user's basal heart-rate limits (MeasuresLimits template: 50 .. 200 - age).</summary>
        static readonly double[] HRLimits = { 50, 200 - (DateTime.Now.Year - 1980) };

        /// <summary>
        /// Runs the work on the host's loop, where the app's models run, and blocks the test until
        /// it ends.
        /// </summary>
        static T Run<T>(Func<Task<T>> work) => HostPlatform.Loop.Invoke(work).GetAwaiter().GetResult();

        /// <summary>A reading the cloud holds for the demo user; the app pulls it at login.</summary>
        void CloudMeasure(byte measureId, DateTime local, double value1, double value2 = 0, bool overRange = false) =>
            Cloud.Store.List("measuresLogs").Add(new JObject
            {
                { "SubjectslogId2", DemoId2 }, { "MeasuresId", measureId }, { "TimeStampId", local.ToUniversalTime().ToString("s") },
                { "Value1", value1 }, { "Value2", value2 }, { "OverRange", overRange }, { "Updatedate", DateTime.UtcNow.ToString("s") }
            });

        /// <summary>
        /// Opens the MEASUREMENTS tile and lays the page out as a phone's platform does (the host does not),
        /// which is when MeasuresPage builds its measure tiles.
        /// </summary>
        string OpenMeasures()
        {
            SignInToHome();
            return TapTile("MEASUREMENTS");
        }

        /// <summary>
        /// Single throws unless exactly one tile on the page has this key.
        /// </summary>
        LastMeasureValueFrame TileOf(string key) => HostPlatform.Loop.Invoke(() =>
            Phone.CurrentPage.FindByName<FlexLayout>("layMeasures").Children.OfType<LastMeasureValueFrame>().Single(f => f.Key == key));

        /// <summary>
        /// Takes the trimmed lines after the title up to the next "(tap)" line, without the "[n]
        /// (button) " prefix: "[12] (button) &lt;icon f21e&gt;" gives "&lt;icon f21e&gt;".
        /// </summary>
        internal static string Tile(string screen, string title) =>
            string.Join("\n", screen.Split('\n').SkipWhile(l => l.Trim() != title).Skip(1).TakeWhile(l => !l.Contains("(tap)")).Select(l => System.Text.RegularExpressions.Regex.Replace(l.Trim(), @"^\[\d+\] \(button\) ", "")));

        [Fact]
        public void TodaysMeasuresShowLastMinMaxAndOverRangeOfTheContractMeasuresOnly()
        {
            // Midnight plus a minute keeps all three readings on today's date, so yesterday's 40
            // must not become the minimum.
            DateTime today = DateTime.Now.Date.AddMinutes(1);
            CloudMeasure(4, today, 70);
            CloudMeasure(4, today.AddMinutes(1), 165, overRange: true);
            CloudMeasure(4, today.AddMinutes(2), 88);
            CloudMeasure(4, today.AddDays(-1), 40);
            // A measure the contract doesn't list: it must add no tile to the list below.
            CloudMeasure(55, today, 110);

            string screen = OpenMeasures();

            // Upper-case lines are the tile titles; the page title and the user's name are left
            // out.
            Assert.Equal(new[] { "FREQUENZA CARDIACA", "PRESSIONE", "SATURAZIONE", "TEMPERATURA", "PASSI" },
                screen.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l == l.ToUpper() && char.IsLetter(l[0]) && l != "MEASUREMENTS" && l != "ROSSI MARIO"));
            // Last 88, at its own time; min 70 and max 165 come from today only.
            Assert.Equal("<icon f21e>\n88\nbpm\n" + today.AddMinutes(2).ToString("dd MMM HH:mm") + "\n<icon f107>\n70\n<icon f106>\n165",
                Tile(screen, "FREQUENZA CARDIACA"));
            Assert.True((bool)HostPlatform.Loop.Invoke(() => TileOf("heartrate").GetValue(LastMeasureValueFrame.OverRangeProperty)));
            // No pressure reading: icon and unit only, no value line.
            Assert.Equal("<icon f3fd>\nmmHg", Tile(screen, "PRESSIONE"));

            // Tapping the tile's button clears its OverRange flag.
            Do("tap " + System.Text.RegularExpressions.Regex.Match(screen, @"\[(\d+)\] \(button\) <icon f21e>").Groups[1].Value);
            Assert.False((bool)HostPlatform.Loop.Invoke(() => TileOf("heartrate").GetValue(LastMeasureValueFrame.OverRangeProperty)));
        }

        [Fact]
        public void AManualMeasureIsStoredSyncedAndShownOnItsTile()
        {
            OpenMeasures();
            Tap("(button) +");
            // The heart rate entry sits just before SBP and DBP just after, so indexes are
            // reckoned from SBP.
            int sbp = N("SBP");
            Do("type " + (sbp - 1) + " 160");
            Do("type " + sbp + " 120");
            Do("type " + (sbp + 1) + " 80");
            string screen = Tap("(button) Salva");

            Assert.DoesNotContain("Misura manuale", screen);
            Assert.StartsWith("<icon f21e>\n160\nbpm", Tile(screen, "FREQUENZA CARDIACA"));
            Assert.StartsWith("<icon f3fd>\n120-80\nmmHg", Tile(screen, "PRESSIONE"));
            // 160 is above the demo user's 200 - age limit.
            Assert.True((bool)HostPlatform.Loop.Invoke(() => TileOf("heartrate").GetValue(LastMeasureValueFrame.OverRangeProperty)));

            // One save makes one workout log with WorkoutsId 16, and each reading points to it
            // through WorkoutsLogId.
            JObject workout = Cloud.Store.List("workoutsLogs").OfType<JObject>().Single();
            Assert.Equal(DemoId2, (string)workout["SubjectslogId2"]);
            Assert.Equal(16, (int)workout["WorkoutsId"]);
            var measures = Cloud.Store.List("measuresLogs").OfType<JObject>().OrderBy(m => (int)m["MeasuresId"]).ToList();
            // A heart rate stores Value2 0; 120/80 is within the pressure limits.
            Assert.Equal(new[] { "4:160/0:True", "5:120/80:False" },
                measures.Select(m => m["MeasuresId"] + ":" + (double)m["Value1"] + "/" + (double)m["Value2"] + ":" + m["OverRange"]));
            Assert.All(measures, m => Assert.Equal((string)workout["Id"], (string)m["WorkoutsLogId"]));
        }

        [Fact]
        public void TheDaysHeartRateChartShowsTheManualReadings()
        {
            OpenMeasures();
            while (DateTime.Now.Minute % 15 == 14 && DateTime.Now.Second >= 40) Do("wait 1"); // all three in one quarter-hour
            foreach (string hr in new[] { "72", "110", "90" })
            {
                Tap("(button) +");
                Do("type " + (N("SBP") - 1) + " " + hr);
                Tap("(button) Salva");
            }
            string screen = TapTile("FREQUENZA CARDIACA");

            // The day's chart has a column per quarter-hour (stamped a second before it): the three readings make one, at their mean.
            Assert.Contains("min 72\n max 110\n", screen);
            // 96 columns, one per quarter-hour of the day; the three readings make one, (72 + 110
            // + 90) / 3 = 90.67.
            Assert.Matches(@"\(chart\) SfChart\n   \(series\) ColumnSeries Value1: 96 points, 1 not zero\n     [-\d]+ [\d:]+  90\.67\n"
                + @"   \(strip line\) 50\n   \(strip line\) " + HRLimits[1] + "\n", screen);
        }

        [Fact]
        public void PickingAnotherLocalUserShowsThatUsersMeasures()
        {
            // Measure 17 shows on SATURAZIONE; this reading belongs to the demo user only.
            CloudMeasure(17, DateTime.Now, 97);
            SignInToHome();
            var other = Guid.NewGuid();
            Run(async () =>
            {
                // A second local user, stored on the app's loop, with a heart rate of her own.
                await new IxreLio.Models.Subjectslog { Id = "BNCNNA80A41F205X", Id2 = other, Name1 = "BIANCHI", Name2 = "ANNA" }.Create();
                await new MeasuresLog { SubjectslogId2 = other, MeasuresId = 4, Value1 = 64, TimeStampId = DateTime.UtcNow }.Create();
                return true;
            });
            TapTile("MEASUREMENTS");

            string screen = Tap("(button) <icon f007>");
            // Index 0 is BIANCHI ANNA and 1 is ROSSI MARIO, as picked below.
            Assert.Contains("(picker) - {0=BIANCHI ANNA, 1=ROSSI MARIO}", screen);
            screen = Do("pick " + N("(picker)") + " 0");

            screen = WaitFor("BIANCHI ANNA\n");
            Assert.DoesNotContain("Seleziona utente", screen);
            Assert.StartsWith("<icon f21e>\n64\nbpm", Tile(screen, "FREQUENZA CARDIACA"));
            Assert.Equal("<icon f604>\n-\n%", Tile(screen, "SATURAZIONE")); // none of hers: not the demo user's 97

            Tap("(button) <icon f007>");
            Do("pick " + N("(picker)") + " 1");
            Assert.StartsWith("<icon f604>\n97\n%", Tile(WaitFor(" ROSSI MARIO\n"), "SATURAZIONE"));
        }

        [Fact]
        public void TheReportButtonShowsOnlyWithTheEstrattoContoService()
        {
            JArray services = (JArray)Cloud.Store.List("contracts")[0]["Config"]["services"];
            // Without the estratto_conto service, the page shows no Report button.
            services.OfType<JObject>().Single(m => (string)m["Id"] == "estratto_conto").Remove();

            string screen = OpenMeasures();

            Assert.Contains("(button) Misura", screen);
            Assert.DoesNotContain("(button) Report", screen);
        }

        [Fact]
        public void TheHealthStatementCountsTheManualReadingsTheAppSendsAgainOnce()
        {
            OpenMeasures();
            Tap("(button) +");
            Do("type " + (N("SBP") - 1) + " 72");
            Type("SBP", "130");
            Do("type " + (N("SBP") + 1) + " 85");
            Tap("(button) Salva");
            Tap("(button) +");
            Do("type " + (N("SBP") - 1) + " 110");
            // The constructor removed the seed's readings, so only these two saves count: heart
            // rate 72 and 110, pressure 130/85 alone.
            Tap("(button) Salva");
            Tap("(button) Report");
            WaitFor("Health statement sent correctly");

            string mail = Cloud.Store.Outbox.Last();
            Assert.Matches(@"\nHeart rate: 2 readings, last 110 on [^,]+, lowest 72, highest 110\nBlood pressure: 1 readings, last 130/85 on [^,]+, lowest 130/85, highest 130/85\n", mail);
        }

        [Fact]
        public void TheBloodPressureChartShowsTheSecondRowOfLastMinAndMax()
        {
            DateTime today = DateTime.Now.Date.AddMinutes(1);
            CloudMeasure(5, today, 120, 80);
            CloudMeasure(5, today.AddMinutes(1), 130, 85);
            CloudMeasure(5, today.AddMinutes(2), 125, 75);
            OpenMeasures();

            TapTile("PRESSIONE");
            // Min and max in the first row take each value on its own: 120 with 75 and 130 with
            // 85. In the second row, 125 belongs to the 75 reading and 130 to the 85 one.
            string screen = WaitFor(" max 130\n");

            // The second row: the last systolic, and the systolic of the lowest and highest diastolic.
            Assert.Contains(" 125-75\n min 120-75\n max 130-85\n 125\n min 125\n max 130\n", screen);
        }

        [Fact]
        public void TheNextMeasureWithoutReadingsShowsNoneOfThePreviousMeasuresValues()
        {
            DateTime today = DateTime.Now.Date.AddMinutes(1);
            CloudMeasure(4, today, 70);
            CloudMeasure(4, today.AddMinutes(1), 88);
            OpenMeasures();
            TapTile("FREQUENZA CARDIACA");
            // Heart rate shows min 70 and max 88; the next measure must not keep them.
            WaitFor(" max 88\n");

            // PRESSIONE, with its second row: both rows empty, none of the heart rate's.
            string screen = Do("tap " + N("<icon f105>"));
            Assert.Contains(" PRESSIONE\n", screen);
            Assert.Contains(" min \n max \n min \n max \n", screen);
        }

        [Fact]
        public void ThePreviousDaysChartHoldsThatDaysValuesWithTheLimitBands()
        {
            DateTime yesterday = DateTime.Now.Date.AddDays(-1);
            CloudMeasure(4, yesterday.AddHours(10), 80);
            CloudMeasure(4, yesterday.AddHours(10).AddMinutes(5), 90);
            CloudMeasure(4, yesterday.AddHours(18), 120);
            CloudMeasure(4, DateTime.Now.Date.AddMinutes(1), 100);
            // Today's 100 and measure 17's 95 must stay out of yesterday's heart rate chart.
            CloudMeasure(17, yesterday.AddHours(10), 95);
            OpenMeasures();
            TapTile("FREQUENZA CARDIACA");

            // The button before the day's date goes back one day.
            string screen = Do("tap " + (N("(button) " + DateTime.Now.ToString("dd/MM/yyyy")) - 1));

            Assert.Contains("(button) " + yesterday.ToString("dd/MM/yyyy"), screen);
            Assert.Contains("min 80", screen);
            // Yesterday's 10:00 and 10:05 readings make one column at (80 + 90) / 2 = 85, stamped
            // 09:59:59. The 18:00 reading is stamped 17:59:59.
            Assert.Contains("max 120", screen);
            // Each quarter-hour's column is stamped a second before it.
            Assert.Contains("(chart) SfChart\n   (series) ColumnSeries Value1: 96 points, 2 not zero\n"
                + "     " + yesterday.AddHours(10).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss") + "  85\n"
                + "     " + yesterday.AddHours(18).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss") + "  120\n"
                + "   (strip line) " + HRLimits[0] + "\n   (strip line) " + HRLimits[1] + "\n", screen);
        }
    
        [Fact]
        public void OverRangeIsCheckedAgainstTheUsersBasalLimitsAndBloodPressureOnBothValues()
        {
            // The user's own heart rate limits, 55 .. 170, take the place of the template's 50 ..
            // 200 - age.
            Cloud.Store.List("measuresLimits").Add(new JObject
            {
                { "SubjectslogId2", DemoId2 }, { "WorkoutsId", 0 }, { "MeasuresId", 4 }, { "MinValue", 55 }, { "MaxValue", 170 },
                { "Updatedate", DateTime.UtcNow.AddDays(1).ToString("s") }
            });
            SignInToHome();

            string[] over = Run(async () =>
            {
                var limits = await MeasuresLimits.GetBasalRangeValues(await IxreLio.Models.Subjectslog.FindLoggedUser());
                return new[] { (4, 160.0, 0.0), (4, 52.0, 0.0), (5, 120.0, 80.0), (5, 120.0, 95.0), (5, 135.0, 80.0), (12, 37.8, 0.0), (1, 99999.0, 0.0) }
                    .Select(r => { var m = new MeasuresLog { MeasuresId = (byte)r.Item1, Value1 = r.Item2, Value2 = r.Item3 }; m.CheckOverRange(limits); return m.OverRange + (m.OverRangeLimits == null ? "" : "[" + string.Join(",", m.OverRangeLimits) + "]"); })
                    .ToArray();
            });

            // 160 is within 55..170 and 52 is below. Pressure is over if systolic leaves 100..130
            // (135) or diastolic leaves 60..90 (95). 37.8 is above 37.5, and measure 1 reports no
            // over range.
            Assert.Equal(new[] { "False", "True[55,170]", "False", "True[100,130,60,90]", "True[100,130,60,90]", "True[35.5,37.5]", "False" }, over);
        }

        [Fact]
        public void AContractMeasureIsShownUntilItsEndDateAndNotAfter()
        {
            JArray measures = (JArray)Cloud.Store.List("contracts")[0]["Config"]["measures"];
            // A measure is shown while now is before its EndDate: tomorrow keeps glycemia, today's
            // midnight drops temperature.
            measures.OfType<JObject>().Single(m => (string)m["Id"] == "glycemia")["EndDate"] = DateTime.Now.Date.AddDays(1).ToString("s");
            measures.OfType<JObject>().Single(m => (string)m["Id"] == "temperature")["EndDate"] = DateTime.Now.Date.ToString("s");

            string screen = OpenMeasures();

            Assert.Contains("GLICEMIA", screen);
            Assert.DoesNotContain("TEMPERATURA", screen);
        }

        [Fact]
        public void ASessionIsStoredAsTheRoundedMeanOfEachMeasure()
        {
            SignInToHome();
            DateTime t = DateTime.UtcNow;

            string[] rows = Run(async () =>
            {
                await MeasuresLog.CreateManual(Guid.Parse(DemoId2), new List<MeasuresLog>
                {
                    new MeasuresLog { MeasuresId = 4, Value1 = 70, TimeStampId = t },
                    new MeasuresLog { MeasuresId = 4, Value1 = 72, TimeStampId = t.AddSeconds(1) },
                    new MeasuresLog { MeasuresId = 4, Value1 = 77, TimeStampId = t.AddSeconds(2) },
                    new MeasuresLog { MeasuresId = 12, Value1 = 36.44, TimeStampId = t.AddSeconds(1) },
                    new MeasuresLog { MeasuresId = 12, Value1 = 36.58, TimeStampId = t.AddSeconds(2) },
                }, 255);
                return (await MeasuresLog.GetLast100()).OrderBy(m => m.MeasuresId).Select(m => m.MeasuresId + "=" + m.Value1 + "@" + (m.TimeStampId == t)).ToArray();
            });

            // (70 + 72 + 77) / 3 = 73 and (36.44 + 36.58) / 2 = 36.51, shown as 36.5. Both rows
            // take t, the session's first time, though measure 12 starts a second later.
            Assert.Equal(new[] { "4=73@True", "12=36.5@True" }, rows);
        }
    }
}
