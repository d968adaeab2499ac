using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BelriTro.Models;
using CynoTix.Host;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>
    /// Personal documents, sports affiliations and entering a site by its QR as the demo
    /// user, from the home page's tiles. The camera, file picker and scanner stand-ins read CYNOTIX_PHOTO,
    /// CYNOTIX_PICK_FILE and CYNOTIX_SCAN.
    /// </summary>
    public class DocumentsTests : PhoneTest, IDisposable
    {
        /// <summary>
        /// The demo user's subjects-log id. The signature request is sent for it, and every
        /// document and certificate saved here must carry it as SubjectsLogId.
        /// </summary>
        const string DemoId = "RSSMRA80A01H501U";

        void IDisposable.Dispose()
        {
            foreach (string name in new[] { "CYNOTIX_PHOTO", "CYNOTIX_PICK_FILE", "CYNOTIX_SCAN", "CYNOTIX_GPS" })
                Environment.SetEnvironmentVariable(name, null);
            Dispose();
        }

        /// <summary>
        /// Each call makes its own temp folder, so the same name (visita.jpg) can be handed out
        /// more than once without one file overwriting another. The tests check names and
        /// locations, never the bytes.
        /// </summary>
        static string TempFile(string name)
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("cynotix-file-").FullName, name);
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            return path;
        }

        /// <summary>
        /// The operator asks for the signature of the demo user's contract: the phone shows each text to
        /// sign, Conferma on an empty pad sends nothing, a stroke drawn on the pad signs it, the cloud keeps the
        /// signatures and serves the report.
        /// </summary>
        [Fact]
        public void A_signature_request_is_signed_text_by_text_and_its_report_opens()
        {
            SignInToHome();
            // The request goes out with no body. Its JSON answer names the report file that the
            // phone should later open.
            var sent = new System.Net.Http.HttpClient().PostAsync(Cloud.BaseUrl + "operator/SignatureRequest?subjectslogid=" + DemoId, null).Result;
            Assert.True(sent.IsSuccessStatusCode);
            string report = (string)JObject.Parse(sent.Content.ReadAsStringAsync().Result)["ReportFilename"];

            // The request reaches the phone asynchronously, so the page is waited for rather than
            // read at once.
            Assert.Contains("accept the contract \"Contratto demo CynoTix\"", WaitFor("== SignaturePage"));
            Tap("(button) Visualizza documento");
            Assert.EndsWith("reports/" + report, WaitForOpened(report));
            // A PDF file starts with "%PDF", so this checks that the opened file is the report and
            // not an error page saved under its name.
            Assert.StartsWith("%PDF", File.ReadAllText(Xamarin.Essentials.Launcher.LastOpened));
            Tap("(button) Conferma");
            // Conferma on an empty pad must not create a response.
            Assert.Empty(Cloud.Store.List("signatureResponses"));
            Sign();
            // The first Conferma after a stroke moves to the second text. The screen it returns
            // must show that text.
            Assert.Contains("I accept \"Abbonamento annuale CynoTix\" from 01/01/2026 to 31/12/2026.", Tap("(button) Conferma"));
            Sign();
            Tap("(button) Conferma");
            Assert.Contains("== MainPage", WaitFor("== MainPage"));
            // One response holds both signatures, one file per text signed. Both files are stored
            // under the request's own signatures folder.
            JObject response = Assert.Single(Cloud.Store.List("signatureResponses").OfType<JObject>());
            Assert.Equal(2, ((JArray)response["Files"]).Count);
            Assert.Equal(2, Cloud.Store.Files.Keys.Count(k => k.StartsWith("signatures/e0a80001-0000-4000-8000-000000000001/")));
        }

        /// <summary>Draws a stroke on the signature pad of the page in view.</summary>
        string Sign() => Do("draw " + N("(signature)") + " 0,0 40,20 80,0");

        string WaitForOpened(string file)
        {
            // Polls up to 60 × 0.25 s = 15 s. LastOpened is null until something is launched, and
            // "!= true" keeps polling in that case.
            for (int i = 0; i < 60 && Xamarin.Essentials.Launcher.LastOpened?.EndsWith(file) != true; i++) Do("wait 0.25");
            return Xamarin.Essentials.Launcher.LastOpened;
        }

        [Fact]
        public void Documents_lists_the_last_twenty_local_documents_and_takes_a_new_one_from_camera_or_file()
        {
            SignInToHome();
            var conn = Globals.Db.GetConnection().Result;
            // 21 documents dated 1 to 21 January, one more than the page lists, so "Doc 1" (the
            // oldest) is the one left out.
            for (int i = 1; i <= 21; i++)
                conn.InsertAsync(new DocumentsLog { Id = Guid.NewGuid(), Name1 = "Doc " + i, CreationDate = new DateTime(2026, 1, i) }).Wait();

            string list = TapTile("DOCUMENTS");
            Assert.Contains("== DocumentsPage", list);
            // The trailing "\n" keeps "Doc 2" from matching inside "Doc 21", and "Doc 1" from
            // matching "Doc 10" to "Doc 19".
            Assert.True(list.IndexOf("Doc 21") < list.IndexOf("Doc 2\n"), list);
            Assert.DoesNotContain("Doc 1\n", list);

            Environment.SetEnvironmentVariable("CYNOTIX_PHOTO", TempFile("photo.jpg"));
            Tap("<icon f067>");
            string photo = Tap("<icon f030>");
            // The photo is saved under a new "picture_….jpg" name. It must exist exactly once
            // under the app's external folder.
            string picture = photo.Split('\n').Select(l => l.Trim()).Single(l => l.StartsWith("picture_") && l.EndsWith(".jpg"));
            Assert.Single(Directory.GetFiles(Globals.ExternalAppFolder, picture, SearchOption.AllDirectories));

            Environment.SetEnvironmentVariable("CYNOTIX_PICK_FILE", TempFile("referto.pdf"));
            Tap("<icon f2ed>");
            Assert.Contains("referto.pdf", Tap("<icon f07c>"));
            // Annulla closes the new-document popup, so its photo prompt is gone from the screen.
            Assert.DoesNotContain("Scatta una foto", Tap("(button) Annulla"));
        }

        /// <summary>Salva checks the fields; a photo and a picked file are kept on the phone, listed and sent to the cloud.</summary>
        [Fact]
        public void Documents_saves_a_photo_and_a_picked_file_on_the_phone_and_sends_them_to_the_cloud()
        {
            SignInToHome();
            TapTile("DOCUMENTS");
            Tap("<icon f067>");
            // Salva on an empty form reports three missing fields and saves nothing.
            Assert.Equal(3, Regex.Matches(Tap("(button) Salva"), "Please enter").Count);

            Environment.SetEnvironmentVariable("CYNOTIX_PHOTO", TempFile("carta.jpg"));
            Tap("<icon f030>");
            Do("pick " + N("(picker) Tipo referto") + " 0");
            Type("(entry) Nome", "Carta identita");
            Tap("(button) Salva");
            Environment.SetEnvironmentVariable("CYNOTIX_PICK_FILE", TempFile("tessera.pdf"));
            Tap("<icon f067>");
            Tap("<icon f07c>");
            Do("pick " + N("(picker) Tipo referto") + " 1");
            Type("(entry) Nome", "Tessera sanitaria");
            string screen = Tap("(button) Salva");

            Assert.DoesNotContain("(button) Salva", screen);
            // Newest first. DocumentsId is numbered 1, 2 in save order, and GetAll returns 2
            // before 1.
            Assert.True(screen.IndexOf("Tessera sanitaria") < screen.IndexOf("Carta identita"), screen); // newest first
            var stored = HostPlatform.Loop.Invoke(() => DocumentsLog.GetAll(20)).Result;
            Assert.Equal(new[] { 2, 1 }, stored.Select(d => d.DocumentsId));
            Assert.All(stored, d => Assert.Equal(DemoId, d.SubjectsLogId));
            // The cloud keeps the documents in the order they were sent.
            Assert.Equal(new[] { "Carta identita", "Tessera sanitaria" }, Cloud.Store.List("documentsLogs").Select(d => (string)d["Name1"]));
            Assert.Contains("documents/" + stored[0].Id + "/tessera.pdf", Cloud.Store.Files.Keys);
            // NeedSync cleared on both means both sends to the cloud completed.
            Assert.DoesNotContain(stored, d => d.NeedSync);
        }

        /// <summary>A saved certificate's note changed (the form asks for the file again) is kept by the cloud with its file.</summary>
        [Fact]
        public void Certificates_an_edited_note_is_listed_on_reopening_and_the_file_kept()
        {
            // Seeded to run from a month ago to eleven months ahead, so the certificate is current
            // when listed.
            Cloud.Store.List("certificates").Add(new JObject
            {
                { "Documentslogid", Guid.NewGuid() }, { "Progressive", 1 }, { "Subjectslogid", DemoId }, { "Ontologiesid", 2302 },
                { "StartDate", DateTime.Today.AddMonths(-1) }, { "StopDate", DateTime.Today.AddMonths(11) }, { "FileName", "visita.jpg" },
            });
            SignInToHome();
            TapTile("CERTIFCATES");
            WaitFor("AGONISTICO");
            Tap("(item)");
            // Editing asks for the file again, so it is removed and picked anew under the same
            // name.
            Tap("<icon f2ed>");
            Environment.SetEnvironmentVariable("CYNOTIX_PICK_FILE", TempFile("visita.jpg"));
            Tap("<icon f07c>");
            Type("(editor) Note", "Visita rinnovata");
            Do("toggle " + N("(checkbox)"));
            Tap("(button) Salva");

            // Going back and reopening makes the page list what the cloud returns, not the form's
            // leftover state.
            Tap("<icon f053>");
            TapTile("CERTIFCATES");
            WaitFor("Visita rinnovata");
            // Still a single entry: the edit updated the certificate instead of adding one, and
            // its file name is unchanged.
            Assert.Equal("visita.jpg", (string)Assert.Single(Cloud.Store.List("certificates"))["FileName"]);
        }

        [Fact]
        public void Affiliations_the_new_entry_popup_closes_on_Annulla()
        {
            SignInToHome();
            TapTile("AFFILIATIONS");
            Tap("<icon f067>");
            string screen = Tap("(button) Annulla");
            Assert.Contains("== AffiliationsPage", screen);
            Assert.DoesNotContain("(button) Salva", screen);
            Assert.Contains("Federazione demo", screen);
        }

        [Fact]
        public void Places_lists_the_seed_places_near_the_position_nearest_first_and_a_search_narrows_them()
        {
            Environment.SetEnvironmentVariable("CYNOTIX_GPS", "41.8960,12.4823"); // Rome, Piazza Venezia
            SignInToHome();
            TapTile("PLACES");
            string screen = WaitFor("Centro Medico Sportivo EUR");
            string[] nearestFirst = { "Poliambulatorio Venezia", "Centro Fisioterapia Trastevere", "Studio Cardiologico Prati", "Laboratorio Analisi Tiburtina", "Centro Medico Sportivo EUR" };
            Assert.Equal(nearestFirst, nearestFirst.OrderBy(name => screen.IndexOf(name)));

            Type("Cerca struttura", "fisio");
            screen = Tap("<icon f002>");
            Assert.Single(Regex.Matches(screen, @"\(item\)"));
            Assert.Contains("Centro Fisioterapia Trastevere", screen);

            // The position is read again when the page reopens. From London no seed place is near,
            // so the list is empty.
            Environment.SetEnvironmentVariable("CYNOTIX_GPS", "51.5074,-0.1278"); // London
            Tap("<icon f053>");
            Assert.DoesNotContain("(item)", TapTile("PLACES"));
        }

        /// <summary>Pharmacies from the Places API (the cloud's stand-in): those within 4 km nearest first, a tap centres the map, a search narrows them.</summary>
        [Fact]
        public void Pharmacies_lists_the_seed_pharmacies_near_the_position_nearest_first_and_a_search_narrows_them()
        {
            Environment.SetEnvironmentVariable("CYNOTIX_GPS", "41.8960,12.4823"); // Rome, Piazza Venezia
            SignInToHome();
            string screen = TapTile("PHARMACIES");
            // Each pharmacy's name sits on the line after its "(tap)" element. Matches come in
            // screen order, so this checks the nearest-first order.
            Assert.Equal(new[] { "Farmacia del Corso", "Farmacia Monti", "Farmacia Trastevere", "Farmacia Prati" },
                Regex.Matches(screen, @"\(tap\) \n\s+(Farmacia[^\n]*)").Select(m => m.Groups[1].Value));
            // The element number is read from the screen and tapped. The map must centre on that
            // pharmacy's coordinates.
            Assert.Contains("(map) centre 41.8838,12.4707,", Do("tap " + Regex.Match(screen, @"\[(\d+)\] \(tap\) \n\s+Farmacia Trastevere").Groups[1].Value));

            Type("Cerca farmacia", "trastevere");
            screen = Tap("<icon f002>");
            Assert.Single(Regex.Matches(screen, @"\(item\)"));
            Assert.Contains("Viale di Trastevere 62, Roma", screen);
            Type("Cerca farmacia", "Ostiense");
            Assert.DoesNotContain("(item)", Tap("<icon f002>"));
            // Tapping this icon clears the search and brings back all four pharmacies.
            Assert.Equal(4, Regex.Matches(Tap("<icon f00d>"), @"\(item\)").Count);

            Environment.SetEnvironmentVariable("CYNOTIX_GPS", "51.5074,-0.1278"); // London
            Tap("<icon f053>");
            Assert.DoesNotContain("(item)", TapTile("PHARMACIES"));
        }

        [Fact]
        public void Affiliations_lists_the_users_memberships_with_card_number_and_dates()
        {
            SignInToHome();
            string screen = TapTile("AFFILIATIONS");
            Assert.Contains("== AffiliationsPage", screen);
            foreach (string shown in new[] { "Federazione demo", "01/01/2026", "31/12/2026", "0001" })
                Assert.Contains(shown, screen);
        }

        /// <summary>
        /// The access checks as the page shows them (the text screen has no colours): each visible check
        /// label, "+" for the first (success colour) label of its pair, "-" for the second (danger colour).
        /// </summary>
        string Checks()
        {
            Phone.WaitIdle();
            return HostPlatform.Loop.Invoke(() =>
            {
                // Each check has two labels. Taking the first one found by text is what separates
                // the "+" label from the "-" one.
                var checks = Labels(Phone.CurrentPage).Where(l => new[] { "Contratto", "Certificato", "Pagamenti", "Accessi" }.Contains(l.Text)).ToList();
                return string.Join(" ", checks.Where(l => l.IsVisible)
                    .Select(l => l.Text + (checks.First(x => x.Text == l.Text) == l ? "+" : "-")));
            });
        }

        /// <summary>
        /// Depth first, each element before its children, so Checks lists labels in the page's tree
        /// order.
        /// </summary>
        static IEnumerable<Label> Labels(Element e) =>
            (e is Label l ? new[] { l } : Enumerable.Empty<Label>()).Concat(((IElementController)e).LogicalChildren.SelectMany(Labels));

        /// <summary>
        /// The app reads this entry at scan time. Edits made after sign-in therefore count on the
        /// next scan.
        /// </summary>
        JObject Contract => (JObject)Cloud.Store.List("documents")[0];

        /// <summary>The demo user paid, with a contract and a medical certificate running for a year and one entry bought.</summary>
        void MakeDemoUserPaid()
        {
            Contract["TotalAmountPayed"] = Contract["TotalAmount"];
            // Exactly one entry, so a second scan is refused on Accessi.
            Contract["AccessCount"] = 1;
            Contract["DocumentsDetailsLogs"][0]["Objectslogpayload"]["StopDate"] = DateTime.Now.AddYears(1);
            Cloud.Store.List("certificates").Add(new JObject { { "Subjectslogid", DemoId }, { "StopDate", DateTime.Now.AddYears(1) } });
        }

        string Scan(string code)
        {
            Environment.SetEnvironmentVariable("CYNOTIX_SCAN", code);
            return Tap("(button) Scan");
        }

        [Fact]
        public void Access_a_paid_user_enters_once_with_every_check_passed_and_is_refused_when_no_entry_is_left()
        {
            MakeDemoUserPaid();
            SignInToHome();
            Assert.Contains("== AccessControlPage", TapTile("LOGIN MODE"));

            Assert.Contains("Access permitted", Scan("0-12"));
            Assert.Equal("Certificato+ Pagamenti+ Contratto+ Accessi+", Checks());
            Assert.Contains("Access not permitted", Scan("0-12"));
            Assert.Equal("Certificato+ Pagamenti+ Contratto+ Accessi-", Checks());
        }

        [Fact]
        public void Access_is_refused_for_each_failing_check_and_for_a_code_that_is_no_site()
        {
            MakeDemoUserPaid();
            // With no entry count, Accessi passes on every scan here, so each block below fails
            // only the check it changes.
            Contract["AccessCount"] = null;
            SignInToHome();
            TapTile("LOGIN MODE");

            Contract["TotalAmountPayed"] = 0.0;
            Assert.Contains("Access not permitted", Scan("0-12"));
            Assert.Equal("Certificato+ Pagamenti- Contratto+ Accessi+", Checks());

            // Each block restores the previous change, so only one check fails at a time.
            Contract["TotalAmountPayed"] = Contract["TotalAmount"];
            Contract["DocumentsDetailsLogs"][0]["Objectslogpayload"]["StopDate"] = DateTime.Now.AddDays(-1);
            Assert.Contains("Access not permitted", Scan("0-12"));
            Assert.Equal("Certificato+ Pagamenti+ Contratto- Accessi+", Checks());

            Contract["DocumentsDetailsLogs"][0]["Objectslogpayload"]["StopDate"] = DateTime.Now.AddYears(1);
            Cloud.Store.List("certificates").Clear();
            Assert.Contains("Access not permitted", Scan("0-12"));
            Assert.Equal("Certificato- Pagamenti+ Contratto+ Accessi+", Checks());

            // A code not in the "0-12" form is reported as an error, not as a refused entry.
            Assert.Contains("Error during control Invalid qr code", Scan("12"));
        }
    }
}
