using System.IO;
using System.Linq;
using CynoTix.Host;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>
    /// The seed's tiles for pages only a tile opens, pictures from an address and the app's plain-http
    /// addresses outside the cloud (issue 9), as the demo user of contract DEMO2026.
    /// </summary>
    public class SeedTilesTests : PhoneTest
    {
        const string DemoId = "RSSMRA80A01H501U";

        [Fact]
        public void EveryTileOfAPageOnlyATileOpensShowsItsPageWithoutError()
        {
            SignInToHome();
            int errors = HostPlatform.UnhandledErrors.Count;
            var tiles = new[]
            {
                ("ECG", "HRVPage"), ("SELF CHECK", "SelfCheckPage"), ("NUTRIZIONE", "NutritionPage"), ("ACTIVITY CALENDAR", "WorkoutsLauncherPage"),
                ("ALIMENTI", "FoodsPage"), ("PHARMACIES", "PharmaMapPage"), ("PLACES", "PlacesPage"), ("PROXIMITIES", "ProximitiesPage"),
                ("PRESCRIZIONI", "PrescriptionsPage"), ("RICETTA", "Ricetta"), ("AGENDA OPERATORE", "CalendarOperatorPage"),
                ("TEST DISPOSITIVI", "DevicesTestPage"), ("SENSORI AMBIENTALI", "AmbientSensorsPage"), ("BADGES", "AccessControlGreenPassPage"),
                ("FIRMWARE UPGRADE", "WarningsPage"), ("CERTIFCATES", "CertificatesPage"),
            };
            foreach (var (tile, page) in tiles)
            {
                string screen = TapTile(tile);
                Assert.Contains("[NavigationPage > " + page + "]", screen);
                if (screen.Contains("-- alert")) Do("ok"); // pharmacies and places: no GPS position here
                Assert.True(errors == HostPlatform.UnhandledErrors.Count, tile + ": " + HostPlatform.UnhandledErrors.LastOrDefault());
                Assert.Contains("[NavigationPage > MainPage]", Do("back"));
            }
        }
    }
}
