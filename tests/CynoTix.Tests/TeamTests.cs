/*
 * Covers the doctor's and patient's sides of the team page, video calls, call buttons and the
 * medical passport. The signed-in phone plays one side, and Other opens a plain SignalR connection
 * on the cloud's hub for the other side. Online state and actionEvent messages therefore travel
 * through the same hub the app uses. Tests seed Cloud.Store before signing in. Because hub
 * messages arrive in the background, they then poll with WaitFor or the host's wait command.
 * Finally they check both the screen and Cloud.Store.VideoCalls, and most close their hub
 * connection when done.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xamarin.Agora.Full.Forms;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>Team, video calls and medical passport and the rules they rest on.</summary>
    public class TeamTests : PhoneTest
    {
        /// <summary>
        /// Subject keys of the demo patient and the seed doctor; the hub query and the store's
        /// video calls use them as ids.
        /// </summary>
        const string Demo = "RSSMRA80A01H501U", Doctor = "VRDLRA75B41F205Y";
        /// <summary>
        /// Glyphs a team row shows for a connected and a disconnected patient.
        /// </summary>
        const string Online = "<icon e35c>", Offline = "<icon e137>";

        /// <summary>A plain SignalR client on the cloud's hub, standing for the other side's phone.</summary>
        async Task<HubConnection> Other(string user, string notificationUser = "")
        {
            // Both user and subjectsLogId carry the given key. The tests pass the doctor as
            // notificationUser when the doctor's team page must see this connection as online. The
            // Newtonsoft protocol lets InvokeAsync return a JObject.
            var hub = new HubConnectionBuilder()
                .WithUrl(Cloud.SignalRUrl + "eventslogHub?user=" + user + "&subjectsLogId=" + user + "&notificationUser=" + notificationUser)
                .AddNewtonsoftJsonProtocol().Build();
            await hub.StartAsync();
            return hub;
        }

        /// <summary>The team row's label of the demo patient, "ROSSI MARIO (age)".</summary>
        string PatientRow() => System.Text.RegularExpressions.Regex.Match(Screen, @"ROSSI MARIO \([^)\n]*\)").Value;

        [Fact]
        public void TheDoctorSeesTheirPatientsLastMeasuresAndOnlineStateAndOpensAPatientsMeasures()
        {
            // A measure of value 77 logged now under this subject id; the team row must show it as
            // the last measure.
            Cloud.Store.List("measuresLogs").Add(new JObject
            {
                { "SubjectslogId2", "6f1c2a34-5b6d-4e7f-8a9b-0c1d2e3f4a5b" }, { "MeasuresId", 4 }, { "TimeStampId", DateTime.UtcNow.ToString("s") },
                { "Value1", 77 }, { "Value2", 0 }, { "OverRange", false }, { "Updatedate", DateTime.UtcNow.ToString("s") }
            });
            // Born on the first of the month six months on, 47 years back: the birthday is half a year away.
            DateTime birth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(6).AddYears(-47);
            // Example: seen on the 15th of a month, the 47th birthday is about 5.5 months away, so
            // the age shown is near 46.5.
            Cloud.Store.Subject(Demo)["Birthdate"] = birth.ToString("s");
            // The patient connects before the doctor signs in, naming the doctor to be notified.
            HubConnection patient = Other(Demo, Doctor).GetAwaiter().GetResult();
            SignInToHome("doctor@cynotix.test", "Doctor2026!");

            TapTile("TEAM");
            // WaitFor waits for the hub to report the patient online; the doctor's own name must
            // not be listed as a patient.
            string screen = WaitFor(Online);
            Assert.Contains("ROSSI MARIO (", screen);
            Assert.DoesNotContain("VERDI LAURA", screen);
            // The last measure's value shows on its own indented line.
            Assert.Contains("   77\n", screen);
            // Strips the name prefix and the closing parenthesis to parse the age, which must
            // match the fractional years since birth within 0.1.
            double age = double.Parse(PatientRow().Substring("ROSSI MARIO (".Length).TrimEnd(')'));
            double years = (DateTime.Now - birth).TotalDays / 365.2425;
            Assert.InRange(age, years - 0.1, years + 0.1);

            // Tapping the row opens that patient's measures, headed by the bare name.
            screen = TapTile(PatientRow());
            Assert.Contains("== MeasuresPage", screen);
            Assert.Contains(" ROSSI MARIO\n", screen);
            patient.DisposeAsync().AsTask().Wait();
        }

        [Fact]
        public void HoldingAPatientOpensTheMenuWhoseVideoCallCallsThePatient()
        {
            HubConnection patient = Other(Demo, Doctor).GetAwaiter().GetResult();
            SignInToHome("doctor@cynotix.test", "Doctor2026!");
            TapTile("TEAM");
            WaitFor(Online);

            // Holding the row opens a menu; the regex takes the number of the item whose next line
            // is the video-call entry.
            string screen = Do("hold " + Tile(PatientRow()));
            string videoCall = System.Text.RegularExpressions.Regex.Match(screen, @"\[(\d+)\] \(item\)\n +Avvia video chiamata").Groups[1].Value;
            Do("tap " + videoCall);

            // The doctor's phone created the call, so the store holds exactly one, from doctor to
            // patient.
            Assert.Contains("== VideoCallPage", WaitFor("== VideoCallPage"));
            var call = Assert.Single(Cloud.Store.VideoCalls.Values);
            Assert.Equal(Demo, (string)call["DestId"]);
            Assert.Equal(Doctor, (string)call["SourceId"]);
            patient.DisposeAsync().AsTask().Wait();
        }

        [Fact]
        public void TeamRowFollowsThePatientConnectingAndDisconnecting()
        {
            SignInToHome("doctor@cynotix.test", "Doctor2026!");
            TapTile("TEAM");
            // With no patient connection the row starts offline, then flips online on connecting
            // and back when the connection stops.
            Assert.Contains(Offline, WaitFor(Offline));

            HubConnection patient = Other(Demo, Doctor).GetAwaiter().GetResult();
            Assert.Contains(Online, WaitFor(Online));
            patient.StopAsync().Wait();
            Assert.DoesNotContain(Online, WaitFor(Offline));
        }

        [Fact]
        public void TheUserVideoCallsTheirDoctorAndEndsTheCall()
        {
            HubConnection doctor = Other(Doctor).GetAwaiter().GetResult();
            JObject incoming = null;
            // The doctor's side keeps the last actionEvent it receives, which must carry the new
            // call's id.
            doctor.On<string>("actionEvent", json => incoming = JObject.Parse(json));
            SignInToHome();

            // The home page's call button starts a video call to the user's doctor at once.
            string screen = Tap("<icon f0f0>");
            Assert.Contains("== VideoCallPage", screen);
            Assert.Contains("VERDI LAURA", screen);
            var call = Assert.Single(Cloud.Store.VideoCalls.Values);
            Assert.Equal(Doctor, (string)call["DestId"]);
            Assert.Equal(Demo, (string)call["SourceId"]);
            // Polls up to 50 waits of 0.1 s for the doctor's side to hear of the call.
            for (int i = 0; i < 50 && incoming == null; i++) Do("wait 0.1");
            Assert.Equal((string)call["CallId"], (string)incoming?["Payload"]?["CallId"]);
            // The app's Agora session must have joined the channel the cloud assigned to the call.
            var session = (AgoraSession)AgoraService.Current;
            Assert.Equal((string)call["Channel"], session.Channel);

            // Hanging up returns home, removes the call from the store and ends the session.
            Tap("<icon f3dd>");
            Assert.Contains("== MainPage", WaitFor("== MainPage"));
            Assert.Empty(Cloud.Store.VideoCalls);
            Assert.False(session.InSession);
            doctor.DisposeAsync().AsTask().Wait();
        }

        /// <summary>The emergency call sends the profile's emergency number: the cloud rings the subject with that phone.</summary>
        [Fact]
        public void TheEmergencyCallRingsTheSubjectWhosePhoneIsTheEmergencyNumber()
        {
            ((JArray)Cloud.Store.Subject(Demo)["Referencepayload"]).Add(new JObject { { "OntologiesId", 912 }, { "Value", "+39 333 7654321" } });
            HubConnection doctor = Other(Doctor).GetAwaiter().GetResult();
            JObject incoming = null;
            doctor.On<string>("actionEvent", json => incoming = JObject.Parse(json));
            SignInToHome();

            // The emergency button rings the doctor. The actionEvent and the stored call are both
            // addressed to the doctor, so the seeded 912 number resolved to that subject.
            Assert.Contains("VERDI LAURA", Tap("<icon f015>"));
            for (int i = 0; i < 50 && incoming == null; i++) Do("wait 0.1");
            Assert.Equal(Doctor, (string)incoming?["DestSubjectslogid"]);
            Assert.Equal(Doctor, (string)Assert.Single(Cloud.Store.VideoCalls.Values)["DestId"]);
            doctor.DisposeAsync().AsTask().Wait();
        }

        /// <summary>The call buttons follow the contract's call services and their expiry.</summary>
        [Fact]
        public void CallButtonsShowOnlyForUnexpiredCallServices()
        {
            var services = (JArray)Cloud.Store.List("contracts").OfType<JObject>().Single()["Config"]["services"];
            // Backdates only call_medic of the single contract to yesterday, so that service is
            // expired while the others stay.
            services.OfType<JObject>().Single(x => (string)x["Id"] == "call_medic")["EndDate"] = DateTime.Now.AddDays(-1).ToString("s");

            string screen = SignInToHome();
            // The doctor video-call button is gone, while the other two call buttons remain.
            Assert.DoesNotContain("<icon f0f0>", screen);
            Assert.Contains("<icon f108>", screen);
            Assert.Contains("<icon f095>", screen);
        }

        /// <summary>A call the other side starts reaches the callee's phone, whose answer reaches the caller.</summary>
        [Fact]
        public void AnIncomingCallOpensTheCallPageAndAcceptingItTellsTheCaller()
        {
            SignInToHome();
            HubConnection doctor = Other(Doctor).GetAwaiter().GetResult();
            JObject accepted = null;
            doctor.On<string>("actionEvent", json => accepted = JObject.Parse(json));
            // The doctor starts the call through the hub; the returned call holds the id the
            // acceptance must echo.
            JObject call = doctor.InvokeAsync<JObject>("StartVideoCall", 0, Demo, 1, Doctor).GetAwaiter().GetResult();

            string screen = WaitFor("== VideoCallPage");
            Assert.Contains("VERDI LAURA", screen);
            // Answering on the incoming-call page sends the acceptance back through the hub to the
            // caller.
            Tap("<icon f095>");
            for (int i = 0; i < 50 && accepted == null; i++) Do("wait 0.1");
            Assert.Equal((string)call["CallId"], (string)accepted?["Payload"]?["CallId"]);
            doctor.DisposeAsync().AsTask().Wait();
        }

        /// <summary>An accepted call that the cloud no longer holds (its answer is null) still ends from the call page.</summary>
        [Fact]
        public void AnAcceptedCallTheCloudNoLongerHoldsStillEnds()
        {
            SignInToHome();
            HubConnection doctor = Other(Doctor).GetAwaiter().GetResult();
            doctor.InvokeAsync<JObject>("StartVideoCall", 0, Demo, 1, Doctor).GetAwaiter().GetResult();
            WaitFor("Videochiamata in entrata...");
            // The cloud forgets the call before the phone answers it.
            Cloud.Store.VideoCalls.Clear();

            Tap("<icon f095>");
            // Gives the answer's background round trip time to return before hanging up.
            Do("wait 0.5");
            Assert.Contains("== MainPage", Tap("<icon f3dd>"));
            doctor.DisposeAsync().AsTask().Wait();
        }

        [Fact]
        public void RejectingARingingCallStopsTheRingtone()
        {
            SignInToHome();
            HubConnection doctor = Other(Doctor).GetAwaiter().GetResult();
            JObject dropped = null;
            doctor.On<string>("actionEvent", json => dropped = JObject.Parse(json));
            doctor.InvokeAsync<JObject>("StartVideoCall", 0, Demo, 1, Doctor).GetAwaiter().GetResult();
            // The ringing page plays the ringtone, which the host prints as a line of its own.
            Assert.Contains("\n-- ringtone playing --\n", WaitFor("Videochiamata in entrata..."));

            // Takes the first hang-up button after the incoming-call text.
            string screen = Do("tap " + System.Text.RegularExpressions.Regex.Match(Screen, @"entrata\.\.\.\n(?:.*\n)*? \[(\d+)\] \(button\) <icon f3dd>").Groups[1].Value);
            Assert.Contains("== MainPage", screen);
            Assert.DoesNotContain("-- ringtone playing --", screen);
            // Waits for the caller's drop event, so the store is checked after the cloud has
            // handled the rejection.
            for (int i = 0; i < 50 && dropped == null; i++) Do("wait 0.1");
            Assert.Empty(Cloud.Store.VideoCalls);
            doctor.DisposeAsync().AsTask().Wait();
        }

        [Fact]
        public void MedicalPassportEntriesAreKeptAfterBackAndShownOnReopening()
        {
            SignInToHome();
            // Finds the number of the editor under the Allergies heading.
            string allergies = System.Text.RegularExpressions.Regex.Match(TapTile("MEDICAL PASSPORT"), @"Allergies\n +\[(\d+)\] \(editor\)").Groups[1].Value;
            Do("type " + allergies + " Penicillina");
            // Back goes home. Reopening must show the typed text, which proves that leaving the
            // page kept it.
            Assert.Contains("== MainPage", Tap("<icon f053>"));

            Assert.Contains("Allergies\n     [" + allergies + "] (editor) \"Penicillina\"", TapTile("MEDICAL PASSPORT"));
        }
    }
}
