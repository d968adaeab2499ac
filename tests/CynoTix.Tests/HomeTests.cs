using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelriTro.Models;
using CynoTix.Host;
using CynoTix.Models;
using CynoTix.Views;
using IxreLio.Models;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>The home page and the logout, as the demo user of contract DEMO2026.</summary>
    public class HomeTests : PhoneTest
    {
        const string DemoId = "RSSMRA80A01H501U";

        PhoneHost _phone;

        /// <summary>
        /// Phone from the base class until Restart replaces it.
        /// </summary>
        PhoneHost Current => _phone ?? Phone;

        /// <summary>Runs app code on the phone's main thread and waits for it.</summary>
        static T Run<T>(Func<Task<T>> work) => HostPlatform.Loop.Invoke(work).GetAwaiter().GetResult();

        static void Run(Func<Task> work) => HostPlatform.Loop.Invoke(work).GetAwaiter().GetResult();

        /// <summary>A new start of the app on the same app data.</summary>
        string Restart()
        {
            // The old host is disposed before the new one starts, so both never run against the
            // same app data.
            Current.Dispose();
            _phone = new PhoneHost();
            _phone.Start();
            return _phone.Render();
        }

        string Press(string text)
        {
            string screen = Current.Render();
            // First looks for an element whose own line contains the text. Failing that, it looks
            // for an element whose indented lines below end with exactly that line, e.g. " [7]
            // (tap) " followed by "   SETTINGS".
            Match m = Regex.Matches(screen, @"^ \[(\d+)\] (.*)$", RegexOptions.Multiline).FirstOrDefault(x => x.Groups[2].Value.Contains(text))
                ?? Regex.Matches(screen, @"^ \[(\d+)\] .*\n((?:   .*\n)*?)   " + Regex.Escape(text) + "$", RegexOptions.Multiline).FirstOrDefault();
            Assert.True(m != null, "no element \"" + text + "\" on\n" + screen);
            Current.Execute("tap " + m.Groups[1].Value);
            return Current.Render();
        }

        /// <summary>The contract's consents, all accepted or none.</summary>
        Dictionary<string, PrivacyItem> Consents(bool accepted)
        {
            var items = Cloud.Store.Map("privacyItems")["2901"].ToObject<Dictionary<string, PrivacyItem>>();
            foreach (PrivacyItem item in items.Values)
                item.Value = accepted;
            return items;
        }

        /// <summary>The demo user stored on this phone as its logged user, with the contract's config, as the login wizard leaves them.</summary>
        void StoreDemoUser(bool privacyAccepted = true)
        {
            Run(async () =>
            {
                Subjectslog user = await Subjectslog.GetRemote(DemoId);
                user.AppRole = Subjectslog.LOGGED_USER;
                user.Privacy = Consents(privacyAccepted);
                await user.Create();
                // Called after Create and before the contract download.
                Subjectslog.ResetLoggedUser();
                await Globals.AppConfig.DownloadContract(DemoId);
            });
        }

        [Fact]
        public void HomeAfterTheWizardShowsTheContractServicesButNotTheExpiredOne()
        {
            Type("Email o Username", "demo@cynotix.test");
            Type("(entry) Password", "Demo2026!");
            Tap("(button) Login");
            string screen = Tap("(button) OK");
            Assert.Contains("== UserPrivacyPage", screen);
            Do("toggle " + N("(switch)"));
            Tap("(button) Next");
            screen = Tap("(button) Salva"); // the profile is complete
            Assert.Contains("== DevicesSearchPage", screen);
            // Counted before the skip, so the checks below only cover the start-up work that
            // follows it.
            int errors = HostPlatform.UnhandledErrors.Count;
            DateTime skipped = DateTime.UtcNow;
            screen = Tap("<icon f04e>"); // skip

            Assert.Contains("[NavigationPage > MainPage]", screen);
            // Matched as whole indented lines, so "NOTE" is not satisfied by "NOTES".
            foreach (string tile in new[] { "MEASUREMENTS", "DEVICE", "DOCUMENTS", "CALENDAR", "NOTES", "NEWS", "POLLS", "SETTINGS", "MISURE", "NOTE", "IMPOSTAZIONI" })
                Assert.Contains("   " + tile + "\n", screen);
            // A prefix only, since the tile's full text is not asserted.
            Assert.Contains("CERTIF", screen); // services_title_certificates, valid
            Assert.DoesNotContain("-- alert", screen);
            // The start-up actions ran to their end: their last call sent the app's info after the contract and version checks.
            JObject info = Assert.Single(Cloud.Store.List("appsinfo").OfType<JObject>());
            Assert.Equal(DemoId, (string)info["Subjectslogid"]);
            Assert.True(info["LastUsed"].Value<DateTime>() >= skipped);
            Assert.Equal(errors, HostPlatform.UnhandledErrors.Count);
        }

        [Fact]
        public void LogoutFromSettingsWipesThePhoneAndShowsTheLoginAgain()
        {
            StoreDemoUser();
            // Skipping the device wizard makes the restart land on MainPage.
            Run(() => Globals.AppConfig.SetValue("skipDevice", "true"));
            Assert.Contains("[NavigationPage > MainPage]", Restart());

            Press("SETTINGS");
            string screen = Press("Forced logout");
            Assert.Contains("All data saved within the application will be removed", screen);
            // Answers the wipe confirmation.
            Current.Execute("yes");
            screen = Current.Render();

            Assert.Contains("== UserLoginPage", screen);
            Assert.Null(Run(() => Subjectslog.FindLoggedUser()));
            Assert.Null(Run(() => Config.FindByName("services")));
            Assert.Null(Run(() => Config.FindByName("skipDevice")));
            Assert.Empty(Globals.AppConfig.Services);
            // Logout closes the existing appsinfo entry with a StopDate instead of adding a new
            // one.
            Assert.NotNull(Assert.Single(Cloud.Store.List("appsinfo").OfType<JObject>())["StopDate"]?.Value<DateTime?>());
            // The wipe is persisted: a fresh start still shows the login.
            Assert.Contains("== UserLoginPage", Restart());
        }

        /// <summary>InitConfig drops services, action bar entries and measures whose EndDate has passed.</summary>
        [Fact]
        public void ExpiredServicesAndMeasuresAreLeftOut()
        {
            // The "s" format gives local times like "2026-03-05T14:00:00".
            string past = DateTime.Now.AddDays(-1).ToString("s"), future = DateTime.Now.AddDays(1).ToString("s");
            // The first id has no EndDate, the second has passed, the third is still ahead, so
            // only the second is dropped.
            string Entries(string a, string b, string c) =>
                "[{\"Id\":\"" + a + "\",\"Config\":{}},{\"Id\":\"" + b + "\",\"Config\":{},\"EndDate\":\"" + past + "\"},{\"Id\":\"" + c + "\",\"Config\":{},\"EndDate\":\"" + future + "\"}]";
            Run(async () =>
            {
                await Globals.AppConfig.SetValue("services", Entries("news", "certificates", "notes"));
                await Globals.AppConfig.SetValue("actionBar", Entries("measures", "notes", "settings"));
                await Globals.AppConfig.SetValue("measures", Entries("heartrate", "temperature", "saturation"));
                await Globals.AppConfig.InitConfig();
            });

            // Kept entries keep their configured order.
            Assert.Equal(new[] { "news", "notes" }, Globals.AppConfig.Services.Keys);
            Assert.Equal(new[] { "measures", "settings" }, Globals.AppConfig.ActionBar.Keys);
            Assert.Equal(new[] { "heartrate", "saturation" }, Globals.AppConfig.Measures.Keys);
            Assert.False(Globals.AppConfig.IsServiceEnabled("certificates"));
        }

        /// <summary>App.InitData's first page for a stored user: privacy, then the device wizard unless skipped or no device service.</summary>
        [Fact]
        public void TheFirstPageForAStoredUserFollowsPrivacyDevicesAndSkip()
        {
            Page First() => Run(() => ((App)Current.App).InitData());
            // MainPage comes wrapped in a NavigationPage.
            Page Shown(Page p) => p is NavigationPage n ? n.CurrentPage : p;

            StoreDemoUser(privacyAccepted: false);
            Assert.IsType<UserPrivacyPage>(First());

            Run(async () =>
            {
                Subjectslog user = await Subjectslog.FindLoggedUser();
                user.Privacy = Consents(true);
                await user.Update();
            });
            // Privacy is now accepted and skipDevice is unset, so the device wizard comes next.
            Assert.IsType<DevicesSearchPage>(First());

            Run(() => Globals.AppConfig.SetValue("skipDevice", "true"));
            Assert.IsType<MainPage>(Shown(First()));

            Run(async () =>
            {
                await Globals.AppConfig.SetValue("skipDevice", "false");
                // The device service's EndDate has passed. With no device service left, MainPage
                // is shown even though skipDevice is false.
                await Globals.AppConfig.SetValue("services", "[{\"Id\":\"news\",\"Config\":{}},{\"Id\":\"device\",\"Config\":{},\"EndDate\":\"2025-01-31T00:00:00\"}]");
            });
            Assert.IsType<MainPage>(Shown(First()));
        }
    }
}
