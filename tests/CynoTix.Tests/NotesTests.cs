using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Notes, news and the company survey from the demo user's home page.</summary>
    public class NotesTests : PhoneTest
    {
        /// <summary>
        /// Notes are keyed by the subject's Id, not by its Id2.
        /// </summary>
        const string DemoId = "RSSMRA80A01H501U";

        /// <summary>
        /// The demo user's notes as the cloud holds them now.
        /// </summary>
        JObject[] CloudNotes => Cloud.Store.Where("notes", n => (string)n["Subjectslogid"] == DemoId).ToArray();

        /// <summary>Taps the first button of a list row (indented on the screen) whose line holds text.</summary>
        string TapInList(string text) =>
            Do("tap " + Regex.Match(Screen, @"^   \[(\d+)\] [^\n]*" + Regex.Escape(text), RegexOptions.Multiline).Groups[1].Value);

        string OpenNotes()
        {
            SignInToHome();
            return TapTile("NOTES");
        }

        [Fact]
        public void ANoteIsCreatedEditedAndDeletedInTheCloud()
        {
            OpenNotes();
            Tap("<icon f067>");
            Type("Titolo", "Spesa");
            Type("(editor)", "Comprare latte");
            string screen = Tap("(button) Salva");
            Assert.Contains("   Spesa\n", screen);
            // Notes2 holds the text and Notes1 the title.
            Assert.Equal("Comprare latte", (string)Assert.Single(CloudNotes)["Notes2"]);

            TapInList("<icon f044>");
            Type("Titolo", "Spesa modificata");
            screen = Tap("(button) Salva");
            Assert.Contains("   Spesa modificata\n", screen);
            Assert.Equal("Spesa modificata", (string)Assert.Single(CloudNotes)["Notes1"]);

            // Deleting asks first; only OK removes the note from the cloud and the list.
            Assert.Contains("Do you confirm the deletion of the note?", TapInList("<icon f2ed>"));
            screen = Do("OK");
            Assert.Empty(CloudNotes);
            Assert.DoesNotContain("(item)", screen);
        }

        [Fact]
        public void TheNewsPageShowsTheContractNewsPageOfTheCloud()
        {
            SignInToHome();
            string url = Cloud.BaseUrl + "pages/news";
            Assert.Contains("(web) " + url + "\n", TapTile("NEWS"));
            using var http = new HttpClient();
            // The web view's address is fetched directly, to check the cloud serves the news page
            // there.
            Assert.Contains("Benvenuto in CynoTix Demo", http.GetStringAsync(url).Result);
        }

        [Fact]
        public void TheSurveyShowsTheCloudSections()
        {
            SignInToHome();
            string screen = TapTile("POLLS");
            Assert.Contains(" Sonno\n Come hai dormito questa settimana?\n", screen);
            Assert.Contains(" Attività fisica\n", screen);
            Assert.Contains("(checkbox) [ ]\n Nuoto\n", screen);
        }

        [Fact]
        public void ASingleChoiceSectionKeepsOneAnswerWhileAMultipleChoiceOneKeepsAll()
        {
            SignInToHome();
            TapTile("POLLS");
            TapTile("Bene");
            string screen = TapTile("Male");
            Assert.Contains("<icon f111>\n   Bene\n", screen);
            // Single choice: after Bene and then Male, only Male, the last tapped, holds the
            // selected icon.
            Assert.Contains("<icon f192>\n   Male\n", screen);

            Do("toggle " + N("(checkbox)"));
            // Multiple choice: two adjacent boxes both stay checked.
            screen = Do("toggle " + (N("(checkbox)") + 1));
            Assert.Contains("(checkbox) [x]\n Camminata\n", screen);
            Assert.Contains("(checkbox) [x]\n Corsa\n", screen);
        }

        [Fact]
        public void ANoteNeedsATitleAndATextAndBlanksDoNotCount()
        {
            OpenNotes();
            Tap("<icon f067>");
            Type("Titolo", "   ");
            Type("(editor)", "Comprare latte");
            string screen = Tap("(button) Salva");
            // A title of spaces counts as empty: one format error, and the entry is left blank.
            Assert.Single(screen.Split("Incorrect field format").Skip(1));
            Assert.Contains("(entry) Titolo: \"\"", screen);
            Assert.Empty(CloudNotes);
        }

        /// <summary>
        /// A note stored straight in the cloud, with a fixed StartDate in UTC.
        /// </summary>
        void AddCloudNote() =>
            Cloud.Store.List("notes").Add(new JObject
            {
                { "Documentslogid", Guid.NewGuid() }, { "Progressive", 1 }, { "Subjectslogid", DemoId }, { "Ontologiesid", 1711 },
                { "Notes1", "Visita" }, { "Notes2", "Portare referti" }, { "Objectslogpayload", new JObject { { "StartDate", new DateTime(2026, 3, 5, 9, 30, 0, DateTimeKind.Utc) } } },
            });

        [Fact]
        public void ACloudNoteIsListedWithItsDateAndStaysUnlessTheUserConfirmsDeletingIt()
        {
            AddCloudNote();
            Assert.Contains("   Thursday, 05 March 2026 09:30:00\n   Visita\n", OpenNotes());
            TapInList("<icon f2ed>");
            // Cancel keeps the note on the screen and in the cloud.
            Assert.Contains("   Visita\n", Do("Cancel"));
            Assert.Single(CloudNotes);
        }

        [Fact]
        public void AnEditLeftWithAnnullaLeavesTheNoteAsItWas()
        {
            AddCloudNote();
            OpenNotes();
            TapInList("<icon f044>");
            Type("Titolo", "Visita spostata");
            Tap("(button) Annulla");
            // Annulla drops the typed title: the form opens again with the stored one.
            Assert.Contains("(entry) Titolo: \"Visita\"", TapInList("<icon f044>"));
        }

        [Fact]
        public void ANoteTheCloudDoesNotTakeIsReportedAndStaysInTheForm()
        {
            OpenNotes();
            Tap("<icon f067>");
            Type("Titolo", "Spesa");
            Type("(editor)", "Comprare latte");
            // With the cloud stopped, saving fails and the form keeps what was typed.
            Cloud.App.StopAsync().Wait();
            string screen = Tap("(button) Salva");
            Assert.Contains("Error during save", screen);
            Assert.Contains("(entry) Titolo: \"Spesa\"", Do("OK"));
        }
    }
}
