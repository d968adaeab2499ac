using Xunit;

namespace CynoTix.Tests
{
    /// <summary>The start: App on the phone stand-in, with no cloud reachable.</summary>
    public class StartTests : PhoneTest
    {
        /// <summary>
        /// No cloud is started, so the login attempt must fail with an error message instead of
        /// reaching the home page.
        /// </summary>
        public StartTests() : base(withCloud: false) { }

        [Fact]
        public void StartsOnTheLoginPageAndSaysWhenTheCloudCannotBeReached()
        {
            string screen = Screen;
            Assert.Contains("== UserLoginPage", screen);
            Assert.Contains("(entry) Email o Username", screen);

            Type("Email o Username", "someone@cynotix.test");
            Type("(entry) Password", "secret");
            screen = Tap("(button) Login");

            Assert.Contains("Error in the login phase", screen);
        }
    }
}
