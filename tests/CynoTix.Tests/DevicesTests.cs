using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelriTro.Models;
using CynoTix.Host;
using Newtonsoft.Json.Linq;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Nordic;
using CynoTix.Server;
using Laerdal.Dfu.Enums;
using Plugin.BLE;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Devices with the simulated S7 band of stubs/Host/peripherals-s7.json, and the rules they rest on.</summary>
    public class DevicesTests : PhoneTest
    {
        const string BandId = "00000000-0000-0000-0000-c1a2b3c4d5e6";
        const string FBandId = "00000000-0000-0000-0000-f1a2b3c4d5e6";

        /// <summary>
        /// CallerFilePath makes the path relative to this source file, so it does not depend on the
        /// working directory, but it needs the source tree present where the tests run.
        /// </summary>
        internal static string S7Json([CallerFilePath] string here = null) =>
            File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "../../stubs/Host/peripherals-s7.json"));

        /// <summary>Another example of stubs/Host, for the radio to hold instead of the S7.</summary>
        static void LoadPeripherals(string file, [CallerFilePath] string here = null) =>
            SimulatedPeripherals.Load(File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "../../stubs/Host", file)));

        /// <summary>The radio outlives a phone: a scan the previous test's phone left running is stopped first.</summary>
        public DevicesTests()
        {
            // Blocks until the scan stops, so the load below starts from an idle radio.
            CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().Wait();
            SimulatedPeripherals.Load(S7Json());
            // The default version equals the band's own firmware (asserted in the pairing test),
            // so no upgrade prompt follows the pairing.
            OfferS7(Cloud.Store);
        }

        /// <summary>The last firmware of the S7 band's model in the cloud's catalogue: by default its own, so no update prompt follows its pairing (the seed offers 20220301.S7.1.NX).</summary>
        internal static void OfferS7(Store store, string version = "20210301.S7.1.NX") =>
            store.Find("devices", "Id", "14")["Notes2"] = "{\"lastFirmware\":\"" + version + "\"}";

        /// <summary>Signs the demo user in up to the wizard's device search and taps the band once it is found.</summary>
        string PairInWizard()
        {
            SignInToDeviceSearch();
            string screen = WaitFor("c1a2-b3c4-d5e6");
            // The item's number is read from the screen, because it depends on the band's place in
            // the list.
            return Do("tap " + Regex.Match(screen, @"\[(\d+)\] \(item\)\n\s+S7\n").Groups[1].Value);
        }

        /// <summary>Signs the demo user in with the F band example and pairs it in the wizard, up to the home page.</summary>
        void PairFBandInWizard()
        {
            LoadPeripherals("peripherals-f.json");
            SignInToDeviceSearch();
            WaitFor("AP-F1A2B3C4D5E6");
            Do("tap " + N("(item)"));
            WaitFor("== MainPage");
        }

        /// <summary>Pairs the band in the wizard and syncs it from home, so that it is idle for the next job.</summary>
        DevicesLog PairAndSync()
        {
            PairInWizard();
            WaitFor("== MainPage");
            Tap("<icon f021>");
            // Polls up to 60 × 0.25 s = 15 s for the first workout log to reach the cloud.
            for (int i = 0; i < 60 && Cloud.Store.List("workoutsLogs").Count == 0; i++) Do("wait 0.25");
            var band = Globals.Ble.DevicesLogMap.Values.Single();
            // Another 15 s at most until the band's radio is free, so the next BLE job finds it
            // idle.
            for (int i = 0; i < 60 && band.APDevice.IsBleBusy; i++) Do("wait 0.25");
            return band;
        }

        /// <summary>
        /// Runs the work on the host's loop and blocks; GetResult rethrows the work's own exception
        /// rather than an AggregateException.
        /// </summary>
        static T Run<T>(Func<Task<T>> work) => HostPlatform.Loop.Invoke(work).GetAwaiter().GetResult();

        /// <summary>
        /// The action ids logged for the band, in store order: 11 on pairing, then 3 on removal.
        /// </summary>
        int[] Actions() => Cloud.Store.List("devicesLogDevicesActions")
            .Where(a => (string)a["DeviceLogId"] == BandId).Select(a => (int)a["DevicesActionsId"]).ToArray();

        [Fact]
        public void PairingInTheWizardAssignsAndInitialisesTheBandThenOpensHome()
        {
            PairInWizard();
            WaitFor("== MainPage");

            var band = Globals.Ble.DevicesLogMap.Values.Single();
            Assert.Equal(("20210301.S7.1.NX", (byte)14), (band.FirmwareId, band.DevicesId));
            Assert.Equal(new[] { 11 }, Actions());
        }

        [Fact]
        public void ABandPairedFromSettingsIsListedThereAndDeleted()
        {
            SignInToHome();
            Assert.DoesNotContain("-- loading", TapTile("DEVICE"));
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
        public void SyncPullsTheBandsLogsIntoTheAppAndPushesThemToTheCloud()
        {
            PairInWizard();
            WaitFor("== MainPage");
            Tap("<icon f021>");
            for (int i = 0; i < 60 && Cloud.Store.List("workoutsLogs").Count == 0; i++) Do("wait 0.25");

            Assert.Single(Cloud.Store.List("workoutsLogs"));
            var hr = Cloud.Store.List("measuresLogs").Where(m => (int)m["MeasuresId"] == 4 && (string)m["DevicesId"] == BandId).Select(m => (double)m["Value1"]).ToList();
            // Each 3-hour slot of the day so far answers its quarter-hours up to now.
            Assert.Subset(new HashSet<double> { 72, 74, 76, 78, 80, 82, 84, 86, 88, 90, 92, 94 }, hr.ToHashSet());
            // At 10:40 this is 640 / 15 = 42, and 41 or 42 readings pass, since the current
            // quarter may not be answered yet.
            int quarters = (int)(DateTime.Now.TimeOfDay.TotalMinutes / 15);
            Assert.InRange(hr.Count, quarters - 1, quarters);
        }

        [Fact]
        public void TheSyncStoresNoReadingLaterThanNowSoAManualReadingIsTheTilesLast()
        {
            PairAndSync();
            Assert.All(Cloud.Store.List("measuresLogs").Where(m => (string)m["DevicesId"] == BandId), m => Assert.True((DateTime)m["TimeStampId"] <= DateTime.UtcNow));

            TapTile("MEASUREMENTS");
            Tap("(button) +");
            // The entry numbered just before the SBP label takes the heart rate.
            Do("type " + (N("SBP") - 1) + " 101");
            string screen = Tap("(button) Salva");

            // The manual reading is the tile's latest because no synced reading is stamped after
            // now.
            Assert.StartsWith("<icon f21e>\n101\nbpm", MeasuresTests.Tile(screen, "FREQUENZA CARDIACA"));
        }

        [Fact]
        public void ASpotMeasureShowsTheBandsReadingsOnTheTilesAndStoresThem()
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
        public void AWorkoutFollowsTheBandsAdvertisementsAndIsSyncedWithItsMeasures()
        {
            PairAndSync();
            TapTile("ACTIVITY CALENDAR");
            Tap("<icon f4cc>");
            Tap("(button) Avvia attività");
            string screen = WaitFor(" °C\n");
            // The temperature shows 0.0 until the first advertisement arrives; this waits up to 5
            // s.
            for (int i = 0; i < 20 && screen.Contains(" 0.0 °C"); i++) screen = Do("wait 0.25");

            Assert.Matches(@" (72|75|78|70) bpm\n Saturazione\n (98|97|99) sp02\n Temperatura\n 36\.\d °C", screen);
            Tap("(button) Ferma attività");
            // Twice back to the home page, where the sync button is.
            Do("back");
            Do("back");
            Tap("<icon f021>");
            // The workout's log is the one with Source 255; this waits up to 10 s for it, then for
            // its measures.
            for (int i = 0; i < 40 && !Cloud.Store.List("workoutsLogs").Any(w => (int)w["Source"] == 255); i++) Do("wait 0.25");
            var workout = Cloud.Store.List("workoutsLogs").Single(w => (int)w["Source"] == 255);
            for (int i = 0; i < 40 && !Cloud.Store.List("measuresLogs").Any(m => (string)m["WorkoutsLogId"] == (string)workout["Id"]); i++) Do("wait 0.25");
            Assert.Equal(MeasuresTests.DemoId2, (string)workout["SubjectslogId2"]);
            Assert.Contains(Cloud.Store.List("measuresLogs"), m => (string)m["WorkoutsLogId"] == (string)workout["Id"] && (int)m["MeasuresId"] == 4 && (string)m["SubjectslogId2"] == MeasuresTests.DemoId2);
            // The pressure keeps the mean of both its values.
            var bp = Cloud.Store.List("measuresLogs").Single(m => (string)m["WorkoutsLogId"] == (string)workout["Id"] && (int)m["MeasuresId"] == 5);
            Assert.Matches(@"^1\d\d/[78]\d$", (double)bp["Value1"] + "/" + (double)bp["Value2"]);
        }

        [Fact]
        public void TheMonitorStopEndsTheBandsMeasureChain()
        {
            var band = PairAndSync().APDevice;
            // BleMessages may still be null before any traffic, hence the ?? "" below.
            band.SaveBleMessages = true;
            Run(() => band.MeasureMonitorStartAsync(0));
            // The stop is sent only once the chain's ";214 2 " entry is logged, so a chain is
            // surely running.
            for (int i = 0; i < 40 && !(band.BleMessages ?? "").Contains(";214 2 "); i++) Do("wait 0.25");
            Run(band.MeasureMonitorStopAsync);
            Do("wait 0.5");
            // Snapshot taken 0.5 s after the stop; 1.5 s later the log must be unchanged, meaning
            // nothing more was sent.
            string stopped = band.BleMessages;
            Do("wait 1.5");

            Assert.Contains(";214 2 ", stopped);
            Assert.Equal(stopped, band.BleMessages);
        }

        [Fact]
        public void ASecondBloodPressureCalibrationIsStoredOnce()
        {
            PairAndSync();
            TapTile("MEASUREMENTS");
            Tap("(button) <icon f013>");
            Do("tap " + Regex.Match(Screen, @"\[(\d+)\] \(item\)\n\s+Blood Pressure Calibration\n").Groups[1].Value);
            Type("(entry) mmHG", "125");
            // The second mmHG entry sits right after the first. The second calibration below
            // changes only the first entry and keeps 82.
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
            // Both calibrations are listed once each, sorted so their list order does not matter.
            // No alert means the second was not refused.
            Assert.Equal(new[] { "125", "130" }, Regex.Matches(screen, @"\(item\)\n.*\n\s+(\d+)\n").Select(m => m.Groups[1].Value).OrderBy(v => v));
        }

        [Fact]
        public void AnFBandsSyncStoresItsProximityContactsThatTheTileListsNewestFirst()
        {
            PairFBandInWizard();
            Tap("<icon f021>");
            for (int i = 0; i < 60 && Cloud.Store.List("workoutsLogs").Count == 0; i++) Do("wait 0.25");

            string screen = TapTile("PROXIMITIES");
            screen = WaitFor("c1a2-b3c4-d5e7");
            // Newest first: the d5e8 contact must be listed above d5e7.
            Assert.True(screen.IndexOf("f1a2-b3c4-d5e8") < screen.IndexOf("c1a2-b3c4-d5e7"), screen);
            Assert.DoesNotContain("-- loading", screen);
        }

        [Fact]
        public void AnFBandsSyncStoresItsSessionsReadingsWithTheBandTheUserAndTheSession()
        {
            PairFBandInWizard();
            Tap("<icon f021>");
            for (int i = 0; i < 60 && !Cloud.Store.List("measuresLogs").Any(m => (int)m["MeasuresId"] == 5); i++) Do("wait 0.25");

            string session = (string)Cloud.Store.List("workoutsLogs").Single()["Id"];
            // Heart-rate rows have Value2 0. Ids of 100 and over are left out, and the rows are
            // sorted as strings so store order does not matter.
            Assert.Equal(new[] { "4 72/0", "4 78/0", "5 118/78" }, Cloud.Store.List("measuresLogs")
                .Where(m => (string)m["DevicesId"] == FBandId && (string)m["SubjectslogId2"] == MeasuresTests.DemoId2 && (string)m["WorkoutsLogId"] == session && (int)m["MeasuresId"] < 100)
                .Select(m => m["MeasuresId"] + " " + (double)m["Value1"] + "/" + (double)m["Value2"]).OrderBy(v => v));
        }

        [Fact]
        public void AnFBandsLogSyncedAgainAddsNoContactOrReadingStoredBefore()
        {
            int syncs = 0;
            // Subscribed before the pairing, so each sync's end is counted. The loop below waits
            // up to 15 s per sync.
            Globals.Ble.BleEvent += (s, e) => { if (e.Type == BleEventType.DeviceSyncEnd) syncs++; };
            PairFBandInWizard();
            for (int sync = 1; sync <= 2; sync++)
            {
                Tap("<icon f021>");
                for (int i = 0; i < 60 && syncs < sync; i++) Do("wait 0.25");
            }

            Assert.Equal(2, syncs);
            // Still the 3 readings of one sync after two, so the second sync stored none again.
            Assert.Equal(3, Run(MeasuresLog.GetLast100).Count(m => m.MeasuresId == 4 || m.MeasuresId == 5));
            TapTile("PROXIMITIES");
            // Two contacts, as after a single sync.
            Assert.Equal(2, Regex.Matches(WaitFor("c1a2-b3c4-d5e7"), "b3c4-d5e").Count);
        }

        [Fact]
        public void ARemovedBandsDriverGetsNoMoreNotificationsAfterANewPairing()
        {
            PairInWizard();
            WaitFor("== MainPage");
            TapTile("DEVICE");
            string screen = WaitFor("20210301.S7.1.NX");
            Do("tap " + Regex.Match(screen, @"\[(\d+)\] \(tap\) \n\s+<icon f2ed>\n\s+Remove").Groups[1].Value);
            Do("yes");
            Do("OK");
            int initialized = 0;
            // Subscribed after the removal, so only the new pairing's initialisation counts. The
            // extra second below leaves time for any second notification to show up.
            Globals.Ble.BleEvent += (s, e) => { if (e.Type == BleEventType.DeviceInitialized) initialized++; };

            Tap("<icon f067>");
            WaitFor("c1a2-b3c4-d5e6");
            Do("tap " + N("(item)"));
            WaitFor("== MainPage");
            Do("wait 1");

            Assert.Equal(1, initialized);
        }

        /// <summary>The S7 paired in the wizard with version offered by the cloud, and the upgrade its pairing offers accepted.</summary>
        void PairS7AcceptingTheUpgradeTo(string version)
        {
            OfferS7(Cloud.Store, version);
            PairInWizard();
            WaitFor("Do you want to upgrade the firmware?");
            Do("yes");
        }

        /// <summary>Back from DEVICE to home and a sync there, until the cloud has the band's session.</summary>
        void SyncFromHomeAfterTheUpdate()
        {
            Do("back");
            Tap("<icon f021>");
            for (int i = 0; i < 60 && Cloud.Store.List("workoutsLogs").Count == 0; i++) Do("wait 0.25");
        }

        /// <summary>Firmware update on the DEVICE page, confirmed.</summary>
        void StartFirmwareUpdate()
        {
            Do("tap " + Regex.Match(WaitFor("Firmware update"), @"\[(\d+)\] \(tap\) \n\s+<icon f353>\n\s+Firmware update").Groups[1].Value);
            Do("yes");
        }

        /// <summary>Firmware update on the DEVICE page to its completion, its progress shown: the band's update events, and how often a band is initialised after.</summary>
        (List<DfuEvent> Events, int Initialised) UpdateFirmware()
        {
            var events = new List<DfuEvent>();
            // Subscribed on the one paired band's driver before the update starts, so the first
            // state is caught.
            Globals.Ble.DevicesLogMap.Values.Single().APDevice.DfuProgressEvent += (s, e) => events.Add(e);
            int initialised = 0;
            Globals.Ble.BleEvent += (s, e) => { if (e.Type == BleEventType.DeviceInitialized) initialised++; };
            StartFirmwareUpdate();
            // Waits up to 10 s for a non-zero progress before reading the screen.
            for (int i = 0; i < 40 && !Regex.IsMatch(Screen, @"\(progress\) [1-9]"); i++) Do("wait 0.25");
            Assert.Matches(@"\d+%\n +\(progress\) [1-9]\d*%", Screen); // the page shows the transfer's progress
            // The user looks again only once the update has ended: its alert, come up meanwhile, is on the screen.
            for (int i = 0; i < 120 && !Phone.HasDialog; i++) System.Threading.Thread.Sleep(250);
            Assert.Contains("Update successfully completed", Do("show"));
            Do("ok");
            for (int i = 0; i < 40 && initialised == 0; i++) Do("wait 0.25");
            return (events, initialised);
        }

        /// <summary>
        /// Firmware update of the S7 band, offered after its pairing: the seed's newer version comes from the cloud's
        /// repository, the band restarts as its DFU target, the package goes to completion and the band, initialised again, syncs.
        /// </summary>
        [Fact]
        public void TheS7BandsFirmwareUpdateRunsToCompletionAndTheBandIsInitialisedAgain()
        {
            PairS7AcceptingTheUpgradeTo("20220301.S7.1.NX");
            var (events, initialised) = UpdateFirmware();

            // Distinct keeps the first occurrence of each listed state in order, so repeated
            // Uploading events and other states do not matter.
            Assert.Equal(new[] { DfuState.Validating, DfuState.EnablingDfuMode, DfuState.Uploading, DfuState.DfuCompleted },
                events.Select(e => e.Event).Where(e => e is DfuState.Validating or DfuState.EnablingDfuMode or DfuState.Uploading or DfuState.DfuCompleted).Distinct());
            // The last Uploading event reports the transfer complete.
            Assert.Equal(100, events.Last(e => e.Event == DfuState.Uploading).Progress);
            Assert.Equal(1, initialised);
            SyncFromHomeAfterTheUpdate();
            Assert.Single(Cloud.Store.List("workoutsLogs"));
        }

        /// <summary>The F band's update: its DFU target found, the installation starts and its events reach the driver's to the end.</summary>
        [Fact]
        public void TheFBandsFirmwareUpdateRunsToCompletionAndTheBandIsInitialisedAgain()
        {
            PairFBandInWizard();
            TapTile("DEVICE");
            var (events, initialised) = UpdateFirmware();

            // The F band downloads its package where the S7 validates.
            Assert.Equal(new[] { DfuState.Downloading, DfuState.EnablingDfuMode, DfuState.Uploading, DfuState.DfuCompleted },
                events.Select(e => e.Event).Where(e => e is DfuState.Downloading or DfuState.EnablingDfuMode or DfuState.Uploading or DfuState.DfuCompleted).Distinct());
            Assert.Equal(1, initialised);
        }

        /// <summary>A version the cloud's repository lacks (404): the page shows the error and frees the band, so the next sync reads it.</summary>
        [Fact]
        public void AFailedFirmwareUpdateShowsItsErrorAndTheNextSyncReadsTheBand()
        {
            PairS7AcceptingTheUpgradeTo("20230101.S7.1.NX");
            StartFirmwareUpdate();
            // 30 s for the download error, whose text is shown as one run.
            WaitFor("Error during updateError download fileNotFound", 30);
            Do("ok");
            SyncFromHomeAfterTheUpdate();

            // After the failure the band is free again, so its session reaches the cloud.
            Assert.Single(Cloud.Store.List("workoutsLogs"));
        }

        [Fact]
        public void TheBenchTestRunsEveryCheckOnTheUnitAndRegistersItsReport()
        {
            LoadPeripherals("peripherals-bench.json");
            SignInToHome();
            TapTile("TEST DISPOSITIVI");
            Tap("(button) Scan");
            string screen = WaitFor("Display: Ok", 40);
            Assert.Contains("Batteria: 80", screen);
            Assert.Contains("X: 16", screen);
            Assert.Contains("Y: -272", screen);
            Assert.Contains("Z: 1024", screen);
            Tap("(button) Registra");
            for (int i = 0; i < 40 && Cloud.Store.List("deviceTestReports").Count == 0; i++) Do("wait 0.25");

            var report = Cloud.Store.List("deviceTestReports").Single();
            Assert.Equal(("20210301.R7.1.NX", 80), ((string)report["FirmwareVersion"], (int)report["Battery"]));
        }

        [Fact]
        public void TheAmbientSensorsPageShowsEachThermoBeaconsReadings()
        {
            LoadPeripherals("peripherals-ambient.json");
            SignInToHome();
            TapTile("SENSORI AMBIENTALI");
            string screen = WaitFor("A4-C1-38-00-00-02");
            Do("back");

            Assert.Matches(@"A4-C1-38-00-00-01\n[^-]*\n +22\.[56]\n +<icon f750>\n +45\.[024]", screen);
            Assert.Matches(@"A4-C1-38-00-00-02\n[^-]*\n +18\.[78]\n +<icon f750>\n +57\.[24]", screen);
        }

        [Fact]
        public void TheSearchOffersOnlyUnpairedBandsByNameAndRefusesOneWithNoDriverForItsServicesOrName()
        {
            var peripherals = JArray.Parse(S7Json());
            // An AP- name with no driver, refused below, and a band of another name that must
            // never be offered.
            peripherals.Add(new JObject { { "id", "00000000-0000-0000-0000-c1a2b3c4d5e7" }, { "name", "AP-0000C1A2B3C4" } });
            peripherals.Add(new JObject { { "id", "00000000-0000-0000-0000-c1a2b3c4d5e8" }, { "name", "Mi Band" } });
            SimulatedPeripherals.Load(peripherals.ToString());

            PairInWizard();
            WaitFor("== MainPage");
            TapTile("DEVICE");
            Tap("<icon f067>");
            WaitFor("AP-0000C1A2B3C4");
            // Two seconds so every advertisement is in before checking that the absent bands stay
            // absent.
            Do("wait 2");

            // The band already paired is not offered again, a band of another name not at all.
            Assert.DoesNotContain("c1a2-b3c4-d5e6", Screen);
            Assert.DoesNotContain("Mi Band", Screen);
            Do("tap " + N("(item)"));
            string screen = WaitFor("Error while adding device");

            Assert.Contains("== DevicesSearchPage", screen);
        }

        /// <summary>With a band paired, a scheduled measurement's time set on its time picker is kept when the page is left.</summary>
        [Fact]
        public void AScheduledMeasurementsTimeIsKeptOnBack()
        {
            PairInWizard();
            WaitFor("== MainPage");
            TapTile("MEASUREMENTS");
            string menu = Tap("(button) <icon f013>");
            string item = Regex.Match(menu, @"\[(\d+)\] \(item\)\n +Scheduled Measurements\n").Groups[1].Value;
            Do("tap " + item);
            string screen = Tap("<icon f067>");
            Do("time " + Regex.Match(screen, @"\[(\d+)\] \(time\)").Groups[1].Value + " 08:30");
            // The header's back button; opening the item again must show the time that was set.
            Tap("<icon f053>");
            Assert.Contains("(time) 08:30", Do("tap " + item));
        }
    }
}
