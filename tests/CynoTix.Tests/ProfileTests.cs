/*
 * Drives the phone through the wizard's privacy and profile pages and the user menu's profile
 * page, then checks what the cloud stored. SignIn leads to the privacy page, and AcceptPrivacy
 * builds on it to reach the profile page. Tests start from one of them and read results through
 * Subject, Consents and Phone903, which look into Cloud.Store afresh on each read. SmsCode reads
 * the newest outbox SMS, so a test must make the app send one before calling it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Profile jobs: privacy consents, complete the profile with the SMS check, delete the account.</summary>
    public class ProfileTests : PhoneTest
    {
        /// <summary>
        /// Key of the demo user's subject in the cloud's store; every lookup below uses it.
        /// </summary>
        const string Demo = "RSSMRA80A01H501U";

        /// <summary>
        /// Read anew on each access, so after the account is deleted it yields null, as the delete
        /// test expects.
        /// </summary>
        JObject Subject => Cloud.Store.Subject(Demo);

        /// <summary>
        /// The demo user's consents under key 2901 of the userPrivacy map; the ?[] keeps this null
        /// while no consent has been stored.
        /// </summary>
        JToken Consents => Cloud.Store.Map("userPrivacy")[Demo]?["2901"];

        /// <summary>
        /// Value of the first reference entry with OntologiesId 903, the one these tests check as
        /// the validated phone; null when no such entry exists.
        /// </summary>
        string Phone903 => Subject["Referencepayload"].FirstOrDefault(r => (int)r["OntologiesId"] == 903)?["Value"]?.ToString();

        /// <summary>Signs the demo user in and passes the disclaimer: the wizard's privacy page shows.</summary>
        string SignIn()
        {
            Type("Email o Username", "demo@cynotix.test");
            Type("(entry) Password", "Demo2026!");
            // Login brings up the disclaimer alert, and its OK opens the privacy page that is
            // returned.
            Tap("(button) Login");
            return Tap("(button) OK");
        }

        /// <summary>Accepts the mandatory consent and goes on to the wizard's profile page.</summary>
        string AcceptPrivacy()
        {
            SignIn();
            // Toggles the first switch on the page, the mandatory consent; the marketing consent
            // is left off.
            Do("toggle " + N("(switch)"));
            return Tap("(button) Next");
        }

        /// <summary>
        /// Takes the digits after "code: " in the newest outbox message that holds "SMS to"; Last
        /// throws if no SMS has been sent.
        /// </summary>
        string SmsCode() => Regex.Match(Cloud.Store.Outbox.Last(m => m.Contains("SMS to")), @"code: (\d+)").Groups[1].Value;

        [Fact]
        public void PrivacyConsentsComeFromTheServerAndAreStoredThere()
        {
            string screen = SignIn();
            Assert.Contains("== UserPrivacyPage", screen);
            Assert.Contains("Ho letto e accetto l'informativa sulla privacy", screen);

            Do("toggle " + N("(switch)"));
            Assert.Contains("== UserConfigPage", Tap("(button) Next"));
            // Next stored both consents: the toggled one true, the untouched marketing one false.
            Assert.True((bool)Consents["privacy_terms"]["Value"]);
            Assert.False((bool)Consents["privacy_marketing"]["Value"]);
        }

        [Fact]
        public void CompletesTheProfileAndValidatesThePhoneWithTheSmsCode()
        {
            // An incomplete profile: no phone, no birth place.
            Subject["Referencepayload"].First(r => (int)r["OntologiesId"] == 903).Remove();
            // Without birth data the page must ask for the birth place, and with the 903 entry
            // removed the telephone entry starts empty.
            Subject["Birthpayload"] = null;
            string screen = AcceptPrivacy();
            Assert.Contains("(entry) Telephone: \"\"", screen);

            Assert.Contains("FRANCIA", screen); // the server's countries
            // Picks the first country, then a search with "MIL" lists localities to choose from.
            Do("pick " + N("(picker) Countries") + " 0");
            Tap("(button) Cerca");
            Type("(entry) \"\"", "MIL");
            // The first result fills in the locality, whose code F205 is stored on saving.
            screen = Tap("(item)");
            Assert.Contains("MILANO", screen);
            Type("(entry) Telephone", "3331112222");
            // Salva stores the birth data at once but only asks for the SMS code for the phone, so
            // 903 stays absent until then.
            Assert.Contains("Access code", Tap("(button) Salva"));
            Assert.Equal("F205", Subject["Birthpayload"]["BirthLocalitaCode"].ToString());
            Assert.Null(Phone903);

            Type("(entry) Access code", SmsCode());
            Assert.Contains("== DevicesSearchPage", Tap("(button) Next"));
            Assert.Equal("3331112222", Phone903);
        }

        [Fact]
        public void TheSmsCodeGoesToTheNumberWithItsPlus()
        {
            AcceptPrivacy();
            Type("(entry) Telephone", "+393331112222");
            Assert.Contains("Access code", Tap("(button) Salva"));
            // The trailing space checks that the whole number, plus included, is the SMS
            // recipient.
            Assert.Contains("SMS to +393331112222 ", Cloud.Store.Outbox.Last());
        }

        [Fact]
        public void AnInvalidEmailIsRefusedOnSaving()
        {
            AcceptPrivacy();
            Type("(entry) E-mail", "demo-at-cynotix");
            string screen = Tap("(button) Salva");
            // The error line follows the entry line exactly, literal {0} included. OK returns to
            // the page and the stored email is unchanged.
            Assert.Contains("(entry) E-mail: \"demo-at-cynotix\"\n Incorrect field format. Please modify the data and retry.{0} not valid\n", screen);
            Assert.Contains("-- alert: Data error --", screen);
            Assert.Contains("== UserConfigPage", Do("OK"));
            Assert.Equal("demo@cynotix.test", Subject["Loginpayload"]["Email"].ToString());
        }

        /// <summary>Through the wizard to the home page, then the profile page from the user menu.</summary>
        string OpenProfileFromUserMenu()
        {
            AcceptPrivacy();
            Tap("(button) Salva");
            Tap("(button) <icon f04e>"); // skip the device search
            // MEASUREMENTS opens a page with the settings button, whose first menu item is the
            // profile.
            TapTile("MEASUREMENTS");
            Tap("(button) <icon f013>"); // the user's settings
            return Tap("(item)");
        }

        [Fact]
        public void DeletesTheAccountFromTheProfilePage()
        {
            OpenProfileFromUserMenu();
            Tap("(button) Delete user");

            // The host's yes confirms the deletion: the app returns to login and the subject is
            // gone from the store.
            Assert.Contains("== UserLoginPage", Do("yes"));
            Assert.Null(Subject);
        }

        [Fact]
        public void SavingTheProfileFromTheUserMenuStoresItAndGoesBackToTheMenu()
        {
            // A seeded dashboard layout checks that saving the profile keeps fields the page does
            // not edit.
            Subject["Dashboardpayload"] = new JObject { { "Layout", "compact" } };
            Assert.Contains("(button) Delete user", OpenProfileFromUserMenu());
            Type("(entry) Enter the mobile number", "3330000001");
            Assert.Contains("== UserMenuPage", Tap("(button) Salva"));
            // The number typed on the menu's profile page is stored as reference entry 912.
            Assert.Equal("3330000001", Subject["Referencepayload"].First(r => (int)r["OntologiesId"] == 912)["Value"].ToString());
            // The saves keep the dashboard the subject was stored with.
            Assert.Equal("compact", (string)Subject["Dashboardpayload"]?["Layout"]);
        }

        [Fact]
        public void MandatoryConsentLeftOffBlocksTheWizard()
        {
            SignIn();
            // Without the consent, Next shows an alert. OK leaves the privacy page in place, and
            // no consents are stored.
            string screen = Tap("(button) Next");
            Assert.Contains("You must consent to the mandatory privacy conditions", screen);
            Assert.Contains("== UserPrivacyPage", Do("OK"));
            Assert.Null(Consents);
        }

        [Fact]
        public void WrongSmsCodeIsRefused()
        {
            AcceptPrivacy();
            Type("(entry) Telephone", "3331112222");
            Tap("(button) Salva");
            // Always a wrong code: 111111, or 222222 when 111111 is the one sent.
            Type("(entry) Access code", SmsCode() == "111111" ? "222222" : "111111");

            Assert.Contains("Token Error", Tap("(button) Next"));
            Assert.Contains("Access code", Do("OK"));
            // The refused code leaves the seed's 903 number unchanged.
            Assert.Equal("+393331234567", Phone903);
        }
    }
}
