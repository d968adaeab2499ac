using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CynoTix.Host;
using IxreLio.Models;
using Newtonsoft.Json.Linq;
using BelriTro.Models;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>
    /// Family users and the biometric profile, the contract page, the app settings and the
    /// developer tools, from the SETTINGS tile of the demo user of contract DEMO2026.
    /// </summary>
    public class SettingsTests : PhoneTest
    {
        const string DemoId = "RSSMRA80A01H501U", DemoId2 = "6f1c2a34-5b6d-4e7f-8a9b-0c1d2e3f4a5b";
        const string Back = "(button) <icon f053>";

        /// <summary>
        /// Runs the app's async code on the host platform's loop and blocks the test until it ends.
        /// GetResult rethrows the task's own exception, not an AggregateException.
        /// </summary>
        static T Run<T>(Func<Task<T>> work) => HostPlatform.Loop.Invoke(work).GetAwaiter().GetResult();

        /// <summary>Taps the list item one of whose text lines is text.</summary>
        string TapItem(string text)
        {
            // Matches an item header " [n] (item)" and then, lazily, its three-space indented
            // lines up to one that is exactly text. A header has only one leading space, so the
            // match cannot run on into the next item. Regex.Escape keeps dots and brackets in text
            // literal.
            Match m = Regex.Match(Screen, @"^ \[(\d+)\] \(item\)\n(?:   [^\n]*\n)*?   " + Regex.Escape(text) + "$", RegexOptions.Multiline);
            Assert.True(m.Success, "no item \"" + text + "\" on\n" + Screen);
            return Do("tap " + m.Groups[1].Value);
        }

        /// <summary>The text lines of the list item whose lines include text.</summary>
        static string Item(string screen, string text) =>
            Regex.Matches(screen, @"^ \[\d+\] \(item\)\n((?:   [^\n]*\n?)*)", RegexOptions.Multiline)
                .Select(m => m.Groups[1].Value).FirstOrDefault(lines => lines.Split('\n').Any(l => l.Trim() == text));

        /// <summary>The settings menu's developer item.</summary>
        static Match DeveloperItem(string screen) => Regex.Match(screen, @"^ \[(\d+)\] \(item\)\n   Developer mode\n", RegexOptions.Multiline);

        /// <summary>
        /// Signs in, opens SETTINGS and taps each item in order. With no items it returns the
        /// settings menu itself.
        /// </summary>
        string OpenSettings(params string[] items)
        {
            SignInToHome();
            string screen = TapTile("SETTINGS");
            foreach (string item in items)
                screen = TapItem(item);
            return screen;
        }

        string OpenDeveloper(string tool)
        {
            SignInToHome();
            return OpenDeveloperFromHome(tool);
        }

        /// <summary>
        /// Needs the app on the home page. It fails at once if the developer item is missing or
        /// does not open SettingsDeveloperPage, before the tool is looked for.
        /// </summary>
        string OpenDeveloperFromHome(string tool)
        {
            string screen = TapTile("SETTINGS");
            Match developer = DeveloperItem(screen);
            Assert.True(developer.Success, screen);
            Assert.Contains("== SettingsDeveloperPage", Do("tap " + developer.Groups[1].Value));
            return TapItem(tool);
        }

        JObject CloudSubject(string id) => Cloud.Store.Subject(id);

        [Fact]
        public void UsersListsThePhonesUsersAddsALinkedPersonAndOpensTheirMenu()
        {
            string screen = OpenSettings("Users");
            Assert.Contains("== UsersPage", screen);
            Assert.NotNull(Item(screen, "ROSSI MARIO"));

            Assert.Contains("== UserConfigPage", Tap("(button) <icon f067>"));
            Type("(entry) Cognome", "BIANCHI");
            Type("(entry) Nome", "LUCA");
            Type("(entry) Iden Code", "BNCLCU10A01H501X");
            Do("pick " + N("(picker) Gender") + " 1");
            Do("date " + N("(date)") + " 2010-01-01");
            Do("pick " + N("(picker) Countries") + " 1"); // FRANCIA: no birth place needed
            Type("(entry) Telephone", "+393339876543");
            Type("(entry) E-mail", "luca@cynotix.test");
            screen = Tap("(button) Salva");

            Assert.Contains("== UsersPage", screen);
            // The date picked as 2010-01-01 is listed as 01/01/2010.
            Assert.Contains("01/01/2010", Item(screen, "BIANCHI LUCA"));
            Assert.Equal("BIANCHI", (string)CloudSubject("BNCLCU10A01H501X")["Name1"]);
            Subjectslog local = Run(() => Subjectslog.GetAll()).Single(u => u.Id == "BNCLCU10A01H501X");
            // A person added here is stored on the phone as a linked user.
            Assert.Equal(Subjectslog.LINKED_USER, local.AppRole);

            screen = TapItem("BIANCHI LUCA");
            Assert.Contains("== UserMenuPage", screen);
            Assert.Contains("\n BIANCHI LUCA\n", screen); // whose menu it is, in its header
            Assert.NotNull(Item(screen, "Biometric data"));
        }

        [Fact]
        public void AddingAPersonNeedsTheirTaxCode()
        {
            OpenSettings("Users");
            Tap("(button) <icon f067>");
            Type("(entry) Cognome", "BIANCHI");
            Type("(entry) Nome", "LUCA");
            Do("pick " + N("(picker) Gender") + " 1");
            Do("pick " + N("(picker) Countries") + " 1");
            Type("(entry) Telephone", "+393339876543");
            string screen = Tap("(button) Salva");

            // Saving without the tax code raises an alert. After OK the form stays open and
            // nothing reaches the phone's store or the cloud.
            Assert.Contains("-- alert", screen);
            Do("ok");
            Assert.Contains("== UserConfigPage", Screen);
            Assert.DoesNotContain(Run(() => Subjectslog.GetAll()), u => u.Name1 == "BIANCHI");
            Assert.Null(Cloud.Store.Find("subjects", "Name1", "BIANCHI"));
        }

        /// <summary>Saved on the header's back, the class "Normale" when none was picked.</summary>
        [Fact]
        public void TheBiometricProfileIsSavedOnThePhoneAndTheCloudOnBack()
        {
            OpenSettings("Users", "ROSSI MARIO");
            string screen = TapItem("Biometric data");
            Assert.Contains("== UserBioPage", screen);
            Type("Weight", "72.5");
            Type("Walking step", "75");
            Type("Running step", "110");
            // No save button is tapped: the header's back is what saves, and the cloud is read
            // straight after it.
            Assert.Contains("== UserMenuPage", Tap(Back));

            JObject bio = (JObject)CloudSubject(DemoId)["BioPayload"];
            Assert.Equal("Normale", (string)bio["Class"]);
            Assert.Equal(75, (double)bio["StepWalk"]);
            Assert.Equal(110, (double)bio["StepRun"]);
            Assert.Equal(72.5, (double)bio["Weight"]);
            Assert.Equal("VRDLRA75B41F205Y", (string)bio["Doctor"]); // the rest of the payload is kept

            Tap(Back); // the users list reads the phone's store again
            TapItem("ROSSI MARIO");
            screen = TapItem("Biometric data");
            Assert.Contains("Walking step: \"75\"", screen);
            Assert.Contains("Weight: \"72.5\"", screen);
        }

        /// <summary>The logged user's profile saved from SETTINGS is the one the home page calls with, no restart needed.</summary>
        [Fact]
        public void TheEmergencyNumberSavedFromSettingsIsCalledFromHomeWithoutARestart()
        {
            OpenSettings("Users", "ROSSI MARIO", "Personal settings");
            Type("(entry) Enter the mobile number", "+393337654321");
            Tap("(button) Salva");
            Tap(Back);
            Tap(Back);
            Assert.Contains("== MainPage", Tap(Back));

            Assert.Contains("== VideoCallPage", Tap("<icon f015>"));
            // The cloud resolves the number just saved to the doctor's subject, so the call goes
            // to them within the same session.
            Assert.Equal("VRDLRA75B41F205Y", (string)Assert.Single(Cloud.Store.VideoCalls.Values)["DestId"]);
        }

        [Fact]
        public void TheContractPageShowsTheContractsExpiryAndEachServiceAndMeasure()
        {
            string screen = OpenSettings("Application", "Contract information");

            Assert.Contains("Contratto demo CynoTix [scad. 31/12/2027]", screen);
            Assert.Contains("<icon f058>", Item(screen, "Misure")); // enabled
            Assert.Contains("1.0", Item(screen, "Misure"));
            Assert.Null(Item(screen, "Scadenze")); // the expired service is not in the config
            Assert.Contains("<icon f058>", Item(screen, "Misurazione heart rate"));
            Assert.Contains("<icon f111>", Item(screen, "Misurazione glyceamia")); // expired measure: not enabled
        }

        /// <summary>The language is stored and the app rebuilt; the page shows it again without rebuilding; the info page.</summary>
        [Fact]
        public void TheLanguageIsStoredAndTheAppRebuiltAndTheInfoPageShowsVersionAndCertification()
        {
            string screen = OpenSettings("Application", "Application setting");
            Assert.Contains("== SettingsAppSettingsPage", screen);
            screen = Do("pick " + N("(picker)") + " 1"); // Italian
            // Picking another language asks first; only OK stores it and rebuilds the app.
            Assert.Contains("The application will be reset", screen);
            screen = Do("ok");

            Assert.Contains("[NavigationPage > MainPage]", screen);
            // The language is stored as its code, "it" for Italian, under appLanguage.
            Assert.Equal("it", Run(() => Globals.AppConfig.GetValue<string>("appLanguage")));
            // The rebuilt app is already on the home page, so there is no new sign-in.
            screen = OpenAgain("Application", "Application setting");
            Assert.Contains("(picker) Italian", screen);
            Assert.DoesNotContain("-- alert", screen);

            Tap(Back);
            screen = TapItem("Application information");
            Assert.Contains("CynoTix Demo versione 1.0.0 (1)", screen);
            Assert.Contains("Medical device IIa", screen);
        }

        /// <summary>
        /// Like OpenSettings but without signing in, for when the app already shows the home page.
        /// </summary>
        string OpenAgain(params string[] items)
        {
            string screen = TapTile("SETTINGS");
            foreach (string item in items)
                screen = TapItem(item);
            return screen;
        }

        [Fact]
        public void TheDeveloperToolsNeedAnUnexpiredDebugService()
        {
            JObject debug = ((JArray)Cloud.Store.List("contracts")[0]["Config"]["services"]).OfType<JObject>().Single(s => (string)s["Id"] == "debug");
            // Expired since yesterday and set before the sign-in. "s" writes the sortable
            // yyyy-MM-ddTHH:mm:ss form.
            debug["EndDate"] = DateTime.Now.AddDays(-1).ToString("s");

            string screen = OpenSettings();

            Assert.False(DeveloperItem(screen).Success, screen);
            // Only the developer item goes; the rest of the menu stays.
            Assert.NotNull(Item(screen, "Forced logout"));
        }

        [Fact]
        public void TheSettingsMenuNamesTheDeveloperItemAndTellsWhatItHolds()
        {
            string item = Item(OpenSettings(), "Developer mode");
            Assert.Contains("Configuration files, logs, Bluetooth and workouts for developers", item);
        }

        /// <summary>The Bluetooth page works on the paired band: CONNECT, LISTEN START, then SEND writes and the log shows the answer.</summary>
        [Fact]
        public void DebugBleSendsACommandToThePairedBandAndLogsItsAnswer()
        {
            CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().Wait();
            SimulatedPeripherals.Load(DevicesTests.S7Json());
            DevicesTests.OfferS7(Cloud.Store);
            SignInToDeviceSearch();
            // Waits for the band's id in the search results before tapping S7, which pairs it and
            // returns home.
            string screen = WaitFor("c1a2-b3c4-d5e6");
            Do("tap " + Regex.Match(screen, @"\[(\d+)\] \(item\)\n\s+S7\n").Groups[1].Value);
            WaitFor("== MainPage");

            OpenDeveloperFromHome("Bluetooth logs");
            Tap("(button) CONNECT");
            Tap("(button) LISTEN START");
            Type("(entry)", "AB01");
            Tap("(button) SEND");
            Assert.Contains("[1] (entry) \"\"", WaitFor("(0x) AB\n")); // the command is cleared once written
        }

        [Fact]
        public void DebugConfigSavesTheUrlsTheAppUsesAndLoadsTheDefaultsBack()
        {
            string screen = OpenDeveloper("App cofiguration files");
            Assert.Contains(": \"" + Cloud.ApiUrl + "\"", screen);

            // The entry is found by the URL it shows. SALVA must set both the running value and
            // the stored one.
            Do("type " + N("(entry) " + Cloud.ApiUrl) + " http://127.0.0.1:9/api/");
            Tap("(button) SALVA");
            Assert.Equal("http://127.0.0.1:9/api/", Globals.ApiUrl);
            Assert.Equal("http://127.0.0.1:9/api/", Run(() => Globals.AppConfig.GetValue<string>("apiUrl")));

            // LOAD DEFAULTS puts back the cloud's API and SignalR URLs, both in memory and in the
            // stored config.
            Tap("(button) LOAD DEFAULTS");
            Assert.Equal(Cloud.ApiUrl, Globals.ApiUrl);
            Assert.Equal(Cloud.SignalRUrl, Run(() => Globals.AppConfig.GetValue<string>("signalRUrl")));
        }

        /// <summary>The log the app writes (its logger is on with the debug service) is the one the page shows, sends and clears.</summary>
        [Fact]
        public void ErrorLogShowsTheAppsErrorsSendsThemToTheCloudAndClearsThem()
        {
            SignInToHome();
            // The app turns its logger on at a start with the debug service, which the sign-in's session has not had.
            HostPlatform.Loop.Invoke(() =>
            {
                Globals.Logger.Activate(true);
                // Runs on the loop. With the logger turned on, the exception is written to the log
                // text the page shows.
                Globals.ManageException(new InvalidOperationException("settings test failure"));
            });
            string screen = OpenDeveloperFromHome("Application logs");
            Assert.Contains("settings test failure", screen);

            Tap("(button) Invia log");
            JObject sent = Assert.Single(Cloud.Store.List("errorLogs").OfType<JObject>());
            // The sent log carries the signed-in user's id.
            Assert.Equal(DemoId, (string)sent["Subjectslogid"]);
            Assert.Contains("settings test failure", (string)sent["Log"]["text"]);

            screen = Tap("(button) Cancella log");
            Assert.DoesNotContain("settings test failure", screen);
            // Clearing empties the logger's own text, not only the screen.
            Assert.Equal("", Globals.Logger.GetErrorText());
        }

        [Fact]
        public void DebugWorkoutsListsTheLast100MeasuresNewestFirst()
        {
            DateTime start = DateTime.UtcNow.Date.AddDays(-1);
            // i runs from 0 to 100: 101 measures one minute apart, with Value1 from 1000 to 1100.
            // That is one more than the page lists, so the oldest (1000) must drop out.
            for (int i = 0; i <= 100; i++)
                Cloud.Store.List("measuresLogs").Add(new JObject
                {
                    { "SubjectslogId2", DemoId2 }, { "MeasuresId", 4 }, { "TimeStampId", start.AddMinutes(i).ToString("s") },
                    { "Value1", 1000 + i }, { "Value2", 0 }, { "OverRange", false }, { "Updatedate", DateTime.UtcNow.ToString("s") }
                });

            string screen = OpenDeveloper("Expert mode workouts");

            // The first four-digit value on screen is the newest, 1100.
            Assert.Equal("1100", Regex.Match(screen, @"^   (1\d{3})$", RegexOptions.Multiline).Groups[1].Value); // newest first
            // The screen prints the first 50 rows; the list holds the rest.
            var rows = HostPlatform.Loop.Invoke(() => ((ListView)((AbsoluteLayout)((ContentPage)Phone.CurrentPage).Content).Children[0]).ItemsSource.Cast<MeasuresLog>().ToList());
            Assert.Equal(100, rows.Count);
            Assert.DoesNotContain(rows, m => m.Value1 == 1000);
        }

        /// <summary>A workout's alarm thresholds, set on its range sliders, are kept on back and sent to the cloud.</summary>
        [Fact]
        public void AWorkoutsThresholdsSetOnItsRangeSlidersAreSavedOnBack()
        {
            SignInToHome();
            TapTile("MEASUREMENTS");
            string menu = Tap("(button) <icon f013>");
            Do("tap " + Regex.Match(menu, @"\[(\d+)\] \(item\)\n +Workouts\n").Groups[1].Value);
            Tap("(item)"); // Access mode

            // The range is found by its lower bound of 50 and moved to 60..140.
            Do("range " + N("(range) 50 - ") + " 60 140");
            // Back from the workout page is what saves the thresholds.
            Assert.Contains("== SettingsAppWorkoutsPage", Tap(Back));

            var limit = Cloud.Store.List("measuresLimits").OfType<JObject>().Single(l => (int)l["MeasuresId"] == 4);
            Assert.Equal(new[] { 60.0, 140.0 }, new[] { (double)limit["MinValue"], (double)limit["MaxValue"] });
            // Reopening shows the saved 60 - 140 inside the slider's 40..220 bounds.
            Assert.Contains("(range) 60 - 140 {40..220}", Tap("(item)"));
        }
    }
}
