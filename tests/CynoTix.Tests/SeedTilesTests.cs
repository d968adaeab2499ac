using System;
using System.Collections.Generic;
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
    /// addresses outside the cloud, as the demo user of contract DEMO2026.
    /// </summary>
    public class SeedTilesTests : PhoneTest
    {
        const string DemoId = "RSSMRA80A01H501U";

        [Fact]
        public void EveryTileOfAPageOnlyATileOpensShowsItsPageWithoutError()
        {
            SignInToHome();
            // Count after sign-in: each tile must add no unhandled error.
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
                // The page hides the loading its tile shows (ProximitiesPage doesn't yet: the proximities work's).
                Assert.True(page == "ProximitiesPage" || !screen.Contains("-- loading"), screen);
                if (screen.Contains("-- alert")) Do("ok"); // pharmacies and places: no GPS position here
                Assert.True(errors == HostPlatform.UnhandledErrors.Count, tile + ": " + HostPlatform.UnhandledErrors.LastOrDefault());
                // Back to the home page each time, so the next tile is tapped from there.
                Assert.Contains("[NavigationPage > MainPage]", Do("back"));
            }
            // The food pictures came from http://repos.example through the phone's proxy.
            Assert.True(CynoTix.ViewModels.Food.foods.All(f => File.Exists(Path.Combine(Globals.ExternalAppFolder, f.Image))));
        }

        /// <summary>
        /// The element and all its logical descendants, depth first.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        [Fact]
        public void CertificatesListAndItsPopupShowACertificateWithItsPicture()
        {
            // Any bytes will do: the loaded picture is compared with them byte for byte.
            byte[] picture = { 0xFF, 0xD8, 0xFF, 0xD9 };
            Cloud.Store.Files["certificates/visita.jpg"] = picture;
            Cloud.Store.List("certificates").Add(new JObject
            {
                { "Documentslogid", Guid.NewGuid() }, { "Progressive", 1 }, { "Subjectslogid", DemoId }, { "Ontologiesid", 2302 },
                { "StartDate", DateTime.Today.AddMonths(-1) }, { "StopDate", DateTime.Today.AddMonths(11) }, { "FileName", "visita.jpg" },
            });
            SignInToHome();
            int errors = HostPlatform.UnhandledErrors.Count;

            TapTile("CERTIFCATES");
            // The certificate's row has loaded.
            WaitFor("AGONISTICO");
            // The list row's picture, as the platform loads it.
            var source = (UriImageSource)HostPlatform.Loop.Invoke(() => All(Phone.CurrentPage).OfType<ListView>().Single().TemplatedItems
                .OfType<ViewCell>().SelectMany(c => All(c.View)).OfType<Image>().Single().Source);
            // The preview address takes the certificate's file name.
            Assert.Equal(Cloud.ApiUrl + "Certificateslog/Preview?filename=visita.jpg", source.Uri.ToString());
            using (var loaded = new MemoryStream())
            {
                source.GetStreamAsync().Result.CopyTo(loaded);
                Assert.Equal(picture, loaded.ToArray());
            }

            string popup = Tap("(item)");
            Assert.Contains("visita.jpg", popup);
            Assert.Contains("(button) Salva", popup);
            Assert.Equal(errors, HostPlatform.UnhandledErrors.Count);
        }

        /// <summary>The meal popup's view relays its view model's NavigateClosePopup to the page.</summary>
        [Fact]
        public void FoodsMealPopupClosesOnAnnullaAndOnSalva()
        {
            SignInToHome();
            TapTile("ALIMENTI");
            Assert.Contains("(button) Annulla", Tap("(item)"));
            // Annulla and Salva both close the popup.
            Assert.DoesNotContain("(button) Annulla", Tap("(button) Annulla"));
            Assert.Contains("(button) Salva", Tap("(item)"));
            Assert.DoesNotContain("(button) Salva", Tap("(button) Salva"));
        }

        [Fact]
        public void TheHealthStatementOfTheStoredMeasuresIsMailedToTheReportEmailAndRefusedWithoutOne()
        {
            SignInToHome();
            TapTile("MEASUREMENTS");

            Tap("(button) Report");
            WaitFor("Health statement sent correctly");
            string mail = Cloud.Store.Outbox.Last();
            Assert.StartsWith("==== MAIL to demo@cynotix.test ====\nSubject: CynoTix health statement of ROSSI MARIO\n", mail);
            // This class keeps the seed's readings, so the seed's five calorie readings are in the
            // mail.
            Assert.Contains("\nCalories: 5 readings, last 510 on " + DateTime.Today.ToString("dd/MM/yyyy") + " 19:30, lowest 95, highest 510\n", mail);

            Do("ok");
            // Without the 911 reference there is no address to mail the statement to.
            Cloud.Store.Subject(DemoId)["Referencepayload"].OfType<JObject>().Single(r => (int)r["OntologiesId"] == 911).Remove();
            Tap("(button) Report");
            WaitFor("Error while sending self check");
            // No new mail: the last one is still the same instance.
            Assert.Same(mail, Cloud.Store.Outbox.Last());
        }
    }
}
