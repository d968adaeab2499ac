using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelriTro.Models;
using CynoTix.Host;
using Newtonsoft.Json.Linq;
using Plugin.BLE;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Devices (jobs 9, 12, 13, 15, 19, 27) with the simulated S7 band of stubs/Host/peripherals-s7.json, and the rules they rest on.</summary>
    public class DevicesTests : PhoneTest
    {
        const string BandId = "00000000-0000-0000-0000-c1a2b3c4d5e6";

        static string S7Json([CallerFilePath] string here = null) =>
            File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "../../stubs/Host/peripherals-s7.json"));

        /// <summary>The radio outlives a phone: a scan the previous test's phone left running is stopped first.</summary>
        public DevicesTests()
        {
            CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().Wait();
            SimulatedPeripherals.Load(S7Json());
        }

        /// <summary>Signs the demo user in up to the wizard's device search and taps the band once it is found.</summary>
        string PairInWizard()
        {
            SignInToDeviceSearch();
            string screen = WaitFor("c1a2-b3c4-d5e6");
            return Do("tap " + Regex.Match(screen, @"\[(\d+)\] \(item\)\n\s+S7\n").Groups[1].Value);
        }

        /// <summary>Pairs the band in the wizard and syncs it from home, so that it is idle for the next job.</summary>
        DevicesLog PairAndSync()
        {
            PairInWizard();
            WaitFor("== MainPage");
            Tap("<icon f021>");
            for (int i = 0; i < 60 && Cloud.Store.List("workoutsLogs").Count == 0; i++) Do("wait 0.25");
            var band = Globals.Ble.DevicesLogMap.Values.Single();
            for (int i = 0; i < 60 && band.APDevice.IsBleBusy; i++) Do("wait 0.25");
            return band;
        }

        static T Run<T>(Func<Task<T>> work) => HostPlatform.Loop.Invoke(work).GetAwaiter().GetResult();

        int[] Actions() => Cloud.Store.List("devicesLogDevicesActions")
            .Where(a => (string)a["DeviceLogId"] == BandId).Select(a => (int)a["DevicesActionsId"]).ToArray();

        [Fact]
        public void Job12_PairingInTheWizardAssignsAndInitialisesTheBandThenOpensHome()
        {
            PairInWizard();
            WaitFor("== MainPage");

            var band = Globals.Ble.DevicesLogMap.Values.Single();
            Assert.Equal(("20210301.S7.1.NX", (byte)14), (band.FirmwareId, band.DevicesId));
            Assert.Equal(new[] { 11 }, Actions());
        }

        [Fact]
        public void Job13_ABandPairedFromSettingsIsListedThereAndDeleted()
        {
            SignInToHome();
            TapTile("DEVICE");
            Tap("<icon f067>");
            WaitFor("c1a2-b3c4-d5e6");
            Do("tap " + N("(item)"));
            WaitFor("== MainPage");
            TapTile("DEVICE");
            string screen = WaitFor("20210301.S7.1.NX");
            Assert.Contains("C1A2-B3C4-D5E6", screen);

            Do("tap " + Regex.Match(screen, @"\[(\d+)\] \(tap\) \n\s+<icon f2ed>\n\s+Remove").Groups[1].Value);
            Do("yes");
            screen = Do("OK");

            Assert.DoesNotContain("C1A2-B3C4-D5E6", screen);
            Assert.Empty(Globals.Ble.DevicesLogMap);
            Assert.Equal(new[] { 11, 3 }, Actions());
        }

        [Fact]
        public void Job15_SyncPullsTheBandsLogsIntoTheAppAndPushesThemToTheCloud()
        {
            PairInWizard();
            WaitFor("== MainPage");
            Tap("<icon f021>");
            for (int i = 0; i < 60 && Cloud.Store.List("workoutsLogs").Count == 0; i++) Do("wait 0.25");

            Assert.Single(Cloud.Store.List("workoutsLogs"));
            var hr = Cloud.Store.List("measuresLogs").Where(m => (int)m["MeasuresId"] == 4 && (string)m["DevicesId"] == BandId).Select(m => (double)m["Value1"]).ToList();
            // Each 3-hour slot of the day so far answers its twelve quarter-hours.
            Assert.Equal(new double[] { 72, 74, 76, 78, 80, 82, 84, 86, 88, 90, 92, 94 }, hr.Distinct().OrderBy(v => v));
            Assert.Equal(12 * (DateTime.Now.Hour / 3 + 1), hr.Count);
        }

        [Fact]
        public void Job19_ASpotMeasureShowsTheBandsReadingsOnTheTilesAndStoresThem()
        {
            PairAndSync();
            TapTile("MEASUREMENTS");
            Tap("(button) Misura");
            string screen = WaitFor("120-80");

            Assert.StartsWith("<icon f21e>\n72\nbpm", MeasuresTests.Tile(screen, "FREQUENZA CARDIACA"));
            Assert.StartsWith("<icon f604>\n98\n%", MeasuresTests.Tile(screen, "SATURAZIONE"));
            Assert.StartsWith("<icon f491>\n36.6\n°C", MeasuresTests.Tile(screen, "TEMPERATURA"));
            Tap("(button) Undo");
            for (int i = 0; i < 40 && !Cloud.Store.List("measuresLogs").Any(m => (int)m["MeasuresId"] == 5); i++) Do("wait 0.25");
            var bp = Cloud.Store.List("measuresLogs").Single(m => (int)m["MeasuresId"] == 5);
            Assert.Equal((120.0, 80.0), ((double)bp["Value1"], (double)bp["Value2"]));
        }

        [Fact]
        public void Job27_AWorkoutFollowsTheBandsAdvertisementsAndIsSyncedWithItsMeasures()
        {
            PairAndSync();
            TapTile("ACTIVITY CALENDAR");
            Tap("<icon f4cc>");
            Tap("(button) Avvia attività");
            string screen = WaitFor(" °C\n");
            for (int i = 0; i < 20 && screen.Contains(" 0.0 °C"); i++) screen = Do("wait 0.25");

            Assert.Matches(@" (72|75|78|70) bpm\n Saturazione\n (98|97|99) sp02\n Temperatura\n 36\.\d °C", screen);
            Tap("(button) Ferma attività");
            Do("back");
            Do("back");
            Tap("<icon f021>");
            for (int i = 0; i < 40 && !Cloud.Store.List("workoutsLogs").Any(w => (int)w["Source"] == 255); i++) Do("wait 0.25");
            var workout = Cloud.Store.List("workoutsLogs").Single(w => (int)w["Source"] == 255);
            for (int i = 0; i < 40 && !Cloud.Store.List("measuresLogs").Any(m => (string)m["WorkoutsLogId"] == (string)workout["Id"]); i++) Do("wait 0.25");
            Assert.Contains(Cloud.Store.List("measuresLogs"), m => (string)m["WorkoutsLogId"] == (string)workout["Id"] && (int)m["MeasuresId"] == 4);
        }

        [Fact]
        public void TheMonitorStopEndsTheBandsMeasureChain()
        {
            var band = PairAndSync().APDevice;
            band.SaveBleMessages = true;
            Run(() => band.MeasureMonitorStartAsync(0));
            for (int i = 0; i < 40 && !(band.BleMessages ?? "").Contains(";214 2 "); i++) Do("wait 0.25");
            Run(band.MeasureMonitorStopAsync);
            Do("wait 0.5");
            string stopped = band.BleMessages;
            Do("wait 1.5");

            Assert.Contains(";214 2 ", stopped);
            Assert.Equal(stopped, band.BleMessages);
        }

        [Fact]
        public void Job09_ASecondBloodPressureCalibrationIsStoredOnce()
        {
            PairAndSync();
            TapTile("MEASUREMENTS");
            Tap("(button) <icon f013>");
            Do("tap " + Regex.Match(Screen, @"\[(\d+)\] \(item\)\n\s+Blood Pressure Calibration\n").Groups[1].Value);
            Type("(entry) mmHG", "125");
            Do("type " + (N("(entry) mmHG") + 1) + " 82");
            Tap("(button) Calibrate");
            WaitFor("Blood pressure device calibrated");
            Do("OK");
            Type("(entry) mmHG", "130");
            Tap("(button) Calibrate");
            WaitFor("Blood pressure device calibrated");
            Do("OK");
            string screen = Do("wait 1");

            Assert.DoesNotContain("-- alert", screen);
            Assert.Equal(new[] { "125", "130" }, Regex.Matches(screen, @"\(item\)\n.*\n\s+(\d+)\n").Select(m => m.Groups[1].Value).OrderBy(v => v));
        }

        [Fact]
        public void TheSearchOffersOnlyUnpairedBandsByNameAndRefusesOneWithNoDriverForItsServicesOrName()
        {
            var peripherals = JArray.Parse(S7Json());
            peripherals.Add(new JObject { { "id", "00000000-0000-0000-0000-c1a2b3c4d5e7" }, { "name", "AP-0000C1A2B3C4" } });
            peripherals.Add(new JObject { { "id", "00000000-0000-0000-0000-c1a2b3c4d5e8" }, { "name", "Mi Band" } });
            SimulatedPeripherals.Load(peripherals.ToString());

            PairInWizard();
            WaitFor("== MainPage");
            TapTile("DEVICE");
            Tap("<icon f067>");
            WaitFor("AP-0000C1A2B3C4");
            Do("wait 2");

            // The band already paired is not offered again, a band of another name not at all.
            Assert.DoesNotContain("c1a2-b3c4-d5e6", Screen);
            Assert.DoesNotContain("Mi Band", Screen);
            Do("tap " + N("(item)"));
            string screen = WaitFor("Error while adding device");

            Assert.Contains("== DevicesSearchPage", screen);
        }
    }
}
