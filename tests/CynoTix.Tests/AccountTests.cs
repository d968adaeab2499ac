using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Account jobs: register with a contract code, sign in, recover access.</summary>
    public class AccountTests : PhoneTest
    {
        const string Demo = "demo@cynotix.test";

        /// <summary>
        /// Returns the screen after Modify, so callers assert on the cloud's answer to the filled
        /// form.
        /// </summary>
        string FillRegistration(string email, string dni, string code)
        {
            Tap("Not registered");
            Type("(entry) E-mail", email);
            Type("(entry) Password", "New2026!");
            Type("(entry) Iden Code", dni);
            Type("(entry) Codice contratto", code);
            return Tap("(button) Modify");
        }

        string SignIn(string email, string password)
        {
            Type("Email o Username", email);
            Type("(entry) Password", password);
            return Tap("(button) Login");
        }

        /// <summary>
        /// Edits the stored subject in place, so the cloud sees the address as unverified at the
        /// next sign-in without anything else being saved.
        /// </summary>
        void Unverify(string email)
        {
            var login = (JObject)Cloud.Store.SubjectByEmail(email)["Loginpayload"];
            login.Remove("EmailValidationDate");
            login["emailtoken"] = "t0";
        }

        [Fact]
        public async Task RegistersWithTheContractCodeAndSignsInAfterFollowingTheActivationLink()
        {
            // The tax code and contract code here are the valid ones; the refusal test changes
            // only one of them at a time.
            Assert.Contains("Registrazione completata", FillRegistration("new@cynotix.test", "BNCGVN85C12F205B", "DEMO2026"));
            string screen = Do("OK");
            Assert.Contains("== UserLoginPage", screen);
            Assert.Contains("CynoTix Demo", screen); // the contract's config is in place

            // Single: exactly one mail may reach the new address, and a second one fails the test.
            string mail = Cloud.Store.Outbox.Single(m => m.Contains("MAIL to new@cynotix.test"));
            string link = Regex.Match(mail, @"http://\S+/VerifyEmail\?token=\w+").Value;
            (await new HttpClient().GetAsync(link)).EnsureSuccessStatusCode();

            Assert.Contains("Terms and Conditions", SignIn("new@cynotix.test", "New2026!"));
            Assert.Contains("== UserPrivacyPage", Tap("(button) OK"));
        }

        [Fact]
        public void RegistrationRefusesABadTaxCodeAndAWrongContractCode()
        {
            // Differs from the valid code above only in its last character.
            Assert.Contains("not valid", FillRegistration("new@cynotix.test", "BNCGVN85C12F205A", "DEMO2026"));
            Type("(entry) Iden Code", "BNCGVN85C12F205B");
            Type("(entry) Codice contratto", "WRONG");
            Assert.Contains("Invalid contract code", Tap("(button) Modify"));
            Do("OK");
            // A refused registration leaves no subject in the store.
            Assert.Null(Cloud.Store.SubjectByEmail("new@cynotix.test"));
            Assert.Contains("== UserLoginPage", Tap("<icon f053>")); // the header's back button
        }

        [Fact]
        public async Task SignsInStoresTheContractAndConnectsSignalR()
        {
            Assert.Contains("Terms and Conditions", SignIn(Demo, "Demo2026!"));
            Assert.Contains("== UserPrivacyPage", Tap("(button) OK"));
            Assert.Equal("2901", await Globals.AppConfig.GetValue<string>("privacy"));
            // The hub connects after the sign-in without being awaited, so this polls for up to 50
            // × 100 ms = 5 s before asserting.
            for (int i = 0; i < 50 && !Cloud.Store.HubConnections.Values.Any(v => v.User == "RSSMRA80A01H501U"); i++)
                Thread.Sleep(100);
            Assert.Contains(Cloud.Store.HubConnections.Values, v => v.User == "RSSMRA80A01H501U");
        }

        [Fact]
        public void ConsentsGivenOnceAreNotAskedAgainAtTheNextSignIn()
        {
            SignInToHome();
            TapTile("SETTINGS");
            // The item is found by its label, because its number depends on its place in the
            // settings list.
            Do("tap " + Regex.Match(Screen, @"\[(\d+)\] \(item\)\n   Forced logout").Groups[1].Value);
            Assert.Contains("== UserLoginPage", Do("yes"));

            SignIn(Demo, "Demo2026!");
            // No privacy page comes up this time: OK leads straight to the device search.
            Assert.Contains("== DevicesSearchPage", Tap("(button) OK"));
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndAnUnverifiedAddress()
        {
            Assert.Contains("Incorrect email or password", SignIn(Demo, "wrong"));
            Do("OK");
            // Unverified only after the wrong-password check, so the first refusal comes from the
            // password alone.
            Unverify(Demo);
            Assert.Contains("E-mail address not verified", SignIn(Demo, "Demo2026!"));
            Do("OK");
        }

        [Fact]
        public void RecoversAccessByPasswordResetAndActivationMail()
        {
            Unverify(Demo);
            Tap("delegate this phone");
            Type("(entry) Email", Demo);
            Assert.Contains("password reset steps", Tap("RESET PASSWORD"));
            Do("OK");
            Tap("delegate this phone");
            Assert.Contains("activation email will be received", Tap("RESEND EMAIL ACTIVATION"));
            Do("OK");
            Assert.Contains(Cloud.Store.Outbox, m => m.Contains("MAIL to " + Demo) && m.Contains("password recovery"));
            Assert.Contains(Cloud.Store.Outbox, m => m.Contains("MAIL to " + Demo) && m.Contains("account activation"));
        }
    }
}
