using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xunit;

namespace CynoTix.Tests
{
    /// <summary>
    /// Calendar, courses and lessons as the demo user, from the home page's tiles.
    /// The schedule is turned to a day with "date N" and its appointments are held with "hold N".
    /// </summary>
    public class CalendarTests : PhoneTest
    {
        const string DemoId = "RSSMRA80A01H501U";
        const string Package = "d0a80001-0000-4000-8000-000000000001";
        const string Walk = "c0a80001-0000-4000-8000-000000000002";

        // The next day of the seed's "Camminata di gruppo" (Sun, Tue, Thu, Sat at 09:30, 2 places).
        static readonly DateTime WalkDay = Enumerable.Range(1, 7).Select(d => DateTime.Today.AddDays(d))
            .First(d => d.DayOfWeek == DayOfWeek.Sunday || d.DayOfWeek == DayOfWeek.Tuesday || d.DayOfWeek == DayOfWeek.Thursday || d.DayOfWeek == DayOfWeek.Saturday);
        static readonly DateTime WalkStart = WalkDay.AddHours(9.5);
        /// <summary>
        /// The lesson is on the walk's day, so one ShowDay shows both the course and the lesson.
        /// </summary>
        static readonly DateTime LessonStart = WalkDay.AddHours(15);

        /// <summary>Where the calendar page shows a time the cloud sends: in London time, as the page converts it.</summary>
        static DateTime Shown(DateTime cloudTime) => TimeZoneInfo.ConvertTime(cloudTime, TimeZoneInfo.FindSystemTimeZoneById("Europe/London"));

        string ShowDay(DateTime day) => Do("date " + N("(schedule)") + " " + day.ToString("yyyy-MM-dd"));

        /// <summary>Holds (long-presses) the schedule's appointment that starts at start.</summary>
        string Hold(DateTime start) => Do("hold " + N("(appointment) " + start.ToString("HH:mm")));

        /// <summary>A lesson of the seed's package booked by the operator for the demo user.</summary>
        JObject BookLesson(int progressive, DateTime start)
        {
            // Progressive 1 of this package is already executed in the seed, so bookings start at
            // 2. With LessonslogCount 10 and lessons 1 and 2 taken, 8 are left.
            var lesson = new JObject
            {
                { "Documentslogid", Package }, { "DocumentslogProgressive", 1 }, { "Ontologiesid", 1606 },
                { "Subjectslogid", DemoId }, { "SubjectslogName1", "ROSSI" }, { "SubjectslogName2", "MARIO" },
                { "ScheduledStartDate", start }, { "ScheduledStopDate", start.AddHours(1) },
                { "ProductsName1", "Lezioni di riabilitazione" }, { "LessonslogProgressive", progressive }, { "LessonslogCount", 10 },
                { "ScheduledOperatorsCode", "VRDLRA75B41F205Y" }, { "ScheduledOperatorsName1", "VERDI" }, { "ScheduledOperatorsName2", "LAURA" },
            };
            // Added straight to the cloud's list: callers book before the page loads the calendar,
            // so the page shows the lesson.
            Cloud.Store.List("calendar").Add(lesson);
            return lesson;
        }

        /// <summary>A place taken in the walk session of WalkDay by subject.</summary>
        JObject TakePlace(string subject)
        {
            // A new Documentslogid each time, so two places in the same session never share an id.
            var place = new JObject
            {
                { "CourseDocumentslogid", Walk }, { "CourseProgressive", 1 }, { "Documentslogid", Guid.NewGuid() }, { "DocumentslogProgressive", 1 },
                { "Ontologiesid", 1608 }, { "ProductsName1", "Camminata di gruppo" }, { "Subjectslogid", subject },
                { "ScheduledStartDate", WalkStart }, { "ScheduledStopDate", WalkStart.AddMinutes(90) },
            };
            Cloud.Store.List("calendar").Add(place);
            return place;
        }

        JObject[] PlacesOf(string subject) =>
            Cloud.Store.List("calendar").OfType<JObject>().Where(e => (string)e["CourseDocumentslogid"] == Walk && (string)e["Subjectslogid"] == subject).ToArray();

        string OpenWalk()
        {
            SignInToHome();
            Assert.Contains("== CoursesPage", TapTile("COURSES"));
            ShowDay(WalkDay);
            return Hold(WalkStart);
        }

        [Fact]
        public void MyCalendarOpensTheDaysLessonAndMarksItExecuted()
        {
            JObject lesson = BookLesson(2, LessonStart);
            SignInToHome();
            Assert.Contains("== CalendarPage", TapTile("CALENDAR"));

            // The day's button shows the date that was turned to, in dd/MM/yyyy.
            Assert.Contains("(button) " + WalkDay.ToString("dd/MM/yyyy"), ShowDay(WalkDay));
            string screen = Hold(Shown(LessonStart));
            Assert.Contains(" Lezione\n", screen);
            Assert.Contains("Lezioni di riabilitazione", screen);
            Assert.Contains(Shown(LessonStart).ToString("dd/MM/yyyy HH:mm"), screen);

            screen = Tap("(button) Imposta eseguita");
            Assert.Equal("Esecuzione impostata", ToastExtensions.LastToast);
            Assert.DoesNotContain("Imposta eseguita", screen);
            // The cloud updates the stored object in place, so the JObject returned by BookLesson
            // shows the execution.
            Assert.NotNull((DateTime?)lesson["ExecutionStartDate"]);
            Assert.Equal("VRDLRA75B41F205Y", (string)lesson["ExecutionOperatorsCode"]);
        }

        [Fact]
        public void MyCalendarShowsTodaysLessonAgainWhenTurnedBackToToday()
        {
            DateTime noon = DateTime.Today.AddHours(12);
            BookLesson(3, noon);
            SignInToHome();
            TapTile("CALENDAR");

            ShowDay(WalkDay);
            // Turning away and back to today must load today's lesson again.
            ShowDay(DateTime.Today);
            Assert.Contains("Lezioni di riabilitazione", Hold(Shown(noon)));
        }

        /// <summary>
        /// The operator holds a time cell; OK with no client shows the error; the patient searched
        /// and picked from the suggestions, then their package, OK books the lesson on both calendars.
        /// </summary>
        [Fact]
        public void TheOperatorBooksALessonOfThePatientsPackage()
        {
            SignInToHome("doctor@cynotix.test", "Doctor2026!");
            Assert.Contains("== CalendarOperatorPage", TapTile("AGENDA OPERATORE"));
            ShowDay(WalkDay);
            // Held on an empty time cell rather than on an appointment, which opens the booking
            // form for that date and time.
            string screen = Do("hold " + N("(schedule)") + " " + LessonStart.ToString("HH:mm"));
            Assert.Contains("(date) " + WalkDay.ToString("yyyy-MM-dd"), screen);
            Assert.Contains("(time) 15:00", screen);

            // OK before a client is picked must be refused.
            Assert.Contains("Please enter", Tap("(button) OK"));
            int search = N("(autocomplete)");
            Assert.Contains("{0=ROSSI MARIO}", Do("type " + search + " ros"));
            Do("pick " + search + " 0");
            // The picked patient's packages arrive asynchronously, so the picker is filled only
            // after this.
            WaitFor("{0=Lezioni di riabilitazione}");
            Do("pick " + N("(picker) Lessons") + " 0");
            screen = Tap("(button) OK");

            Assert.DoesNotContain("Please enter", screen);
            // Progressive 2, because the seed's lesson 1 is already in the package.
            JObject lesson = Cloud.Store.List("calendar").OfType<JObject>().Single(e => (string)e["Subjectslogid"] == DemoId && (int)e["LessonslogProgressive"] == 2);
            // The store holds the cell's time as picked, not its London display time.
            Assert.Equal(LessonStart, (DateTime)lesson["ScheduledStartDate"]);
            Assert.Equal(Package, (string)lesson["Documentslogid"]);
            Assert.Equal("VRDLRA75B41F205Y", (string)lesson["ScheduledOperatorsCode"]);
            WaitFor("ROSSI MARIO Lezioni di riabilitazione");
        }

        [Fact]
        public void MarkingALessonMovedMeanwhileIsRefusedAndMarksNoOtherLesson()
        {
            JObject lesson = BookLesson(2, LessonStart);
            SignInToHome();
            TapTile("CALENDAR");
            ShowDay(WalkDay);
            Hold(Shown(LessonStart));
            // Moved in the store after the page has loaded it, so the page asks for a lesson at a
            // time that no longer holds one.
            lesson["ScheduledStartDate"] = LessonStart.AddHours(2);

            Assert.Contains("Schedule not found.", Tap("(button) Imposta eseguita"));
            Do("OK");
            Assert.Null((DateTime?)lesson["ExecutionStartDate"]);
            // The seed's executed lesson 1 keeps its date, so the refusal marked no other lesson.
            JObject first = Cloud.Store.List("calendar").OfType<JObject>().First(e => (int)e["LessonslogProgressive"] == 1);
            Assert.Equal(new DateTime(2026, 1, 15, 10, 0, 0), (DateTime)first["ExecutionStartDate"]);
        }

        [Fact]
        public void EnrolsInACourseOfTheDay()
        {
            string screen = OpenWalk();
            Assert.Contains("Camminata di gruppo", screen);
            Assert.Contains("Non sei iscritto al corso", screen);

            Tap("(button) Iscriviti");
            screen = Do("yes");
            Assert.Contains("All right! You are enrolled in the course", screen);
            Do("ok");

            // Exactly one place: a confirmed enrolment must not store a duplicate.
            Assert.Single(PlacesOf(DemoId));
            Assert.DoesNotContain("(button) Iscriviti", Screen);
        }

        [Fact]
        public void MyLessonPackagesShowTheirLessonsAndHowManyAreLeft()
        {
            BookLesson(2, LessonStart);
            SignInToHome();

            string screen = TapTile("LESSONS");
            Assert.Contains("== LessonsPage", screen);
            Assert.Contains("Lezioni di riabilitazione", screen);
            // 10 lessons less the seed's executed one and the one booked above.
            Assert.Contains("Lezioni rimanenti: \n 8\n", screen);
            Assert.Contains("15/01/2026 10:00\n VERDI LAURA\n Eseguita\n", screen);
            Assert.Contains(LessonStart.ToString("dd/MM/yyyy HH:mm") + "\n VERDI LAURA\n Confermata\n", screen);
        }

        [Fact]
        public void ACourseFilledMeanwhileRefusesTheEnrolmentWithTheCloudsMessage()
        {
            OpenWalk();
            // The two places are filled after the page has shown the course as open, so the
            // refusal can only come from the cloud.
            TakePlace("VRDLRA75B41F205Y");
            TakePlace("SPPRTT00A01H501X");

            Tap("(button) Iscriviti");
            string screen = Do("yes");
            Assert.Contains("The course is full.", screen);
            Do("ok");
            Assert.Empty(PlacesOf(DemoId));
        }

        [Fact]
        public void LeavingACourseFromItsTimetableFreesThePlace()
        {
            // Taken before the page opens, so the page shows the user as enrolled.
            TakePlace(DemoId);
            string screen = OpenWalk();
            Assert.Contains("Sei iscritto al corso", screen);

            Tap("(button) Disiscriviti");
            screen = Do("yes");
            Assert.Contains("All right! You have been disenrolled from the course", screen);
            Do("ok");
            Assert.Empty(PlacesOf(DemoId));
        }

        [Fact]
        public void DroppingFromTheCalendarLeavesAFreeCourseAndFreesALesson()
        {
            TakePlace(DemoId);
            BookLesson(2, LessonStart);
            SignInToHome();
            TapTile("CALENDAR");
            ShowDay(WalkDay);

            string screen = Hold(Shown(WalkStart));
            Assert.Contains(" Corso\n", screen);
            Tap("(button) Elimina");
            Assert.Contains("All right! You have been disenrolled from the course", Do("yes"));
            Do("ok");
            Assert.Empty(PlacesOf(DemoId));

            Assert.Contains(" Lezione\n", Hold(Shown(LessonStart)));
            // A lesson is dropped with no yes/no prompt, and with the same message a course gives.
            Assert.Contains("All right! You have been disenrolled from the course", Tap("(button) Elimina"));
            Do("ok");
            JObject stored = Cloud.Store.List("calendar").OfType<JObject>().Single(e => (string)e["Documentslogid"] == Package && (int)e["LessonslogProgressive"] == 2);
            // The lesson is kept with no schedule date rather than removed, which frees it for its
            // package.
            Assert.Null((DateTime?)stored["ScheduledStartDate"]);
            Assert.DoesNotContain("(appointment) " + Shown(LessonStart).ToString("HH:mm"), Screen);
        }
    }
}
