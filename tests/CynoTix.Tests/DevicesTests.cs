using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Plugin.BLE;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Devices (jobs 12, 13, 15) with the simulated S7 band of stubs/Host/peripherals-s7.json, and the rules they rest on.</summary>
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
