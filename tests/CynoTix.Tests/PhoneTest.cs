using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using CynoTix.Host;
using CynoTix.Server;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Xamarin.Forms and the app's Globals are process-wide: the phone tests run one at a time.</summary>
    [CollectionDefinition("phone", DisableParallelization = true)]
    public class PhoneCollection { }

    /// <summary>
    /// A phone (stubs/Host) starting CynoTix.App with empty app data, against a cloud (stubs/Server)
    /// started in-process on a free loopback port; without a cloud, the app's urls point at a closed port.
    /// </summary>
    [Collection("phone")]
    public abstract class PhoneTest : IDisposable
    {
        protected readonly ServerApp Cloud;
        protected readonly PhoneHost Phone;

        static PhoneTest() => HostPlatform.Init();

        protected PhoneTest(bool withCloud = true)
        {
            string data = Directory.CreateTempSubdirectory("cynotix-").FullName;
            Environment.SetEnvironmentVariable("CYNOTIX_DATA", data);
            Cloud = withCloud ? ServerApp.Start() : null;
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "hostsettings.json")));
            settings["apiUrl"] = Cloud?.ApiUrl ?? "http://127.0.0.1:9/api/";
            settings["signalRUrl"] = Cloud?.SignalRUrl ?? "http://127.0.0.1:9/";
            string cloud = Cloud?.BaseUrl ?? "http://127.0.0.1:9/";
            settings["httpProxy"] = cloud;
            settings["placesApiUrl"] = cloud + "maps/api/place/";
            settings["reposUrl"] = cloud + "repos/";
            HostPlatform.SettingsPath = Path.Combine(data, "hostsettings.json");
            File.WriteAllText(HostPlatform.SettingsPath, settings.ToJsonString());
            // The app caches its logged user in a static that would outlive the previous test's phone.
            IxreLio.Models.Subjectslog.ResetLoggedUser();
            Phone = new PhoneHost();
            Phone.Start();
        }

        /// <summary>The screen as the host prints it.</summary>
        protected string Screen => Phone.Render();

        /// <summary>Runs a host command and returns the screen after it.</summary>
        protected string Do(string command)
        {
            Phone.Execute(command);
            return Screen;
        }

        /// <summary>The number the screen gives the first input element whose line holds text.</summary>
        protected int N(string text)
        {
            string screen = Screen;
            Match m = Regex.Matches(screen, @"^ \[(\d+)\] (.*)$", RegexOptions.Multiline).FirstOrDefault(x => x.Groups[2].Value.Contains(text));
            Assert.True(m != null, "no element \"" + text + "\" on\n" + screen);
            return int.Parse(m.Groups[1].Value);
        }

        protected string Tap(string text) => Do("tap " + N(text));

        /// <summary>The number of the tappable (or holdable) element (a tile) one of whose text lines is text.</summary>
        protected int Tile(string text)
        {
            Match m = Regex.Match(Screen, @"^ \[(\d+)\] \((?:tap|hold)\) [^\n]*\n(?:   [^\n]*\n)*?   " + Regex.Escape(text) + "$", RegexOptions.Multiline);
            Assert.True(m.Success, "no tile \"" + text + "\" on\n" + Screen);
            return int.Parse(m.Groups[1].Value);
        }

        protected string TapTile(string text) => Do("tap " + Tile(text));

        /// <summary>Polls the screen until it holds text (the cloud, the hub and the radio answer in the background).</summary>
        protected string WaitFor(string text, int seconds = 15)
        {
            for (int i = 0; i < seconds * 4 && !Screen.Contains(text); i++) Do("wait 0.25");
            Assert.Contains(text, Screen);
            return Screen;
        }

        /// <summary>Signs a seed user in and goes through the wizard (disclaimer, consents, profile) to the device search.</summary>
        protected string SignInToDeviceSearch(string email = "demo@cynotix.test", string password = "Demo2026!")
        {
            Type("Email o Username", email);
            Type("(entry) Password", password);
            Tap("(button) Login");
            Tap("(button) OK");
            Do("toggle " + N("(switch)"));
            Tap("(button) Next");
            string screen = Tap("(button) Salva");
            Assert.Contains("== DevicesSearchPage", screen);
            return screen;
        }

        /// <summary>Signs a seed user (the demo user unless told) in through the wizard, device search skipped, to the home page.</summary>
        protected string SignInToHome(string email = "demo@cynotix.test", string password = "Demo2026!")
        {
            SignInToDeviceSearch(email, password);
            string screen = Tap("<icon f04e>");
            Assert.Contains("== MainPage", screen);
            return screen;
        }

        protected string Type(string field, string text) => Do("type " + N(field) + " " + text);

        public void Dispose()
        {
            Phone.Dispose();
            Cloud?.Dispose();
        }
    }
}
