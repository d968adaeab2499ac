/*
 * Models one calendar entry for a lesson or course. It carries up to three date/operator sets
 * (requested, scheduled, executed). SetDisplayStartDateAndOperator collapses them into the
 * Display* properties, which then feed the availability checks and the dates written into the
 * subscription, unsubscription and execution URLs. Call it before those members, otherwise
 * DisplayStartDate is still default(DateTime). Most remote calls catch exceptions and return null,
 * false or an empty list instead of throwing.
 */
using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class CalendarScheduler
    {
        public Guid Documentslogid { get; set; }
        public Int64 DocumentslogProgressive { get; set; }
        public Int16 Ontologiesid { get; set; }

        public string Subjectslogid { get; set; }
        public string SubjectslogName1 { get; set; }
        public string SubjectslogName2 { get; set; }

        public DateTime? RequestedStartDate { get; set; }
        public DateTime? RequestedStopDate { get; set; }
        public DateTime? ScheduledStartDate { get; set; }
        public DateTime? ScheduledStopDate { get; set; }
        public DateTime? ExecutionStartDate { get; set; }
        public DateTime? ExecutionStopDate { get; set; }

        public string ProductsName1 { get; set; }
        public string ProductsColor { get; set; }

        public Int32 LessonslogProgressive { get; set; }
        public Int32 LessonslogCount { get; set; }
        /// <summary>
        /// Excluded from JObject.FromObject, so UpdateRemote and CreateRemote never send it and
        /// responses never fill it.
        /// </summary>
        [JsonIgnore]
        public Lessonslog Lessonslog { get; set; }

        public bool ExecutionSigned { get; set; }
        public bool IsPayed { get; set; }
        public DateTime CertificatesStopDate { get; set; }

        public string RequestedOperatorsCode { get; set; }
        public string RequestedOperatorsName1 { get; set; }
        public string RequestedOperatorsName2 { get; set; }

        public string ScheduledOperatorsCode { get; set; }
        public string ScheduledOperatorsName1 { get; set; }
        public string ScheduledOperatorsName2 { get; set; }

        public string ExecutionOperatorsCode { get; set; }
        public string ExecutionOperatorsName1 { get; set; }
        public string ExecutionOperatorsName2 { get; set; }
        public string Notes1 { get; set; }
        public string ScheduleNotes1 { get; set; }
        public Int64 CoursesParticipantMax { get; set; }
        public Int64 CoursesParticipantCount { get; set; }

        /// <summary>
        /// Utilizzato in esclusiva per l'interfaccia rispetto a SubjectslogName1 e SubjectslogName2
        /// </summary>
        public string SubjectslogFullName => SubjectslogName1 + " " + SubjectslogName2;
        public string DisplayOperatorName { get; set; }
        public DateTime DisplayStartDate { get; set; }
        public DateTime DisplayStopDate { get; set; }
        public TimeSpan DisplayStartTime { get; set; }
        public TimeSpan DisplayEndTime { get; set; }
        public bool DeleteSchedule { get; set; }

        /// <summary>
        /// True when the progressive equals the count, e.g. lesson 5 of 5. It is also true when
        /// both are 0.
        /// </summary>
        public bool LastLesson => LessonslogProgressive == LessonslogCount;
        /// <summary>
        /// Compared against the local clock on every read, so the value can change while the object
        /// is alive.
        /// </summary>
        public bool CertificateValid => CertificatesStopDate > DateTime.Now;

        public bool IsSubscribed { get; set; }
        public bool IsExecuted => ExecutionStartDate.HasValue;
        /// <summary>
        /// With CoursesParticipantMax 20 and CoursesParticipantCount 18 this gives 2. It goes
        /// negative if the count exceeds the max.
        /// </summary>
        public Int64 AvailableParticipantCount => CoursesParticipantMax - CoursesParticipantCount;
        /// <summary>
        /// Needs no subscription, at least one free seat and a start still in the future. For
        /// example, 0 free seats makes it false regardless of the date.
        /// </summary>
        public bool IsNotSubscribedAndAvailable => !IsSubscribed && AvailableParticipantCount > 0 && DateTime.Now < DisplayStartDate;
        /// <summary>
        /// Only free courses (1608) and lessons (1606, 1610) qualify, and only before the display
        /// start.
        /// </summary>
        public bool IsUnsubscribable => IsSubscribed && (IsFreeCourse || IsLesson) && DateTime.Now < DisplayStartDate;

        public bool IsLesson => Ontologiesid == 1606 || Ontologiesid == 1610;
        /// <summary>
        /// Because 1608 appears in both IsFreeCourse and IsPaymentCourse, this is true exactly for
        /// 1604 and 1608.
        /// </summary>
        public bool IsCourse => IsFreeCourse || IsPaymentCourse;
        public bool IsFreeCourse => Ontologiesid == 1608;   // Prenotaibile direttamente dal figlio
        public bool IsPaymentCourse => Ontologiesid == 1604 || Ontologiesid == 1608;

        /// <summary>
        /// Picks the first complete pair in the order executed, scheduled, requested. A pair counts
        /// only when both its start and stop have values. If no pair is complete, every Display*
        /// property keeps its previous value. The operator label is Name2 plus the first letter of
        /// Name1, e.g. "ABC" and "Def" give "ABC D". A null Name1 leaves "ABC " with a trailing
        /// space.
        /// </summary>
        public void SetDisplayStartDateAndOperator(bool convertToLondonLocale)
        {
            DateTime startDate;
            DateTime endDate;
            string operatorName;

            // The zone lookup runs on every call, even when convertToLondonLocale is false.
            var UKTimezone = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");

            if (ExecutionStartDate.HasValue && ExecutionStopDate.HasValue)
            {
                // ConvertTime reads the source zone from the value's Kind, treating Unspecified as
                // local, and returns London wall-clock time.
                startDate = convertToLondonLocale ? TimeZoneInfo.ConvertTime(ExecutionStartDate.Value, UKTimezone) : ExecutionStartDate.Value;
                endDate = convertToLondonLocale ? TimeZoneInfo.ConvertTime(ExecutionStopDate.Value, UKTimezone) : ExecutionStopDate.Value;
                operatorName = $"{ExecutionOperatorsName2} {ExecutionOperatorsName1?.Substring(0, 1)}";
            }
            else if (ScheduledStartDate.HasValue && ScheduledStopDate.HasValue)
            {
                startDate = convertToLondonLocale ? TimeZoneInfo.ConvertTime(ScheduledStartDate.Value, UKTimezone) : ScheduledStartDate.Value;
                endDate = convertToLondonLocale ? TimeZoneInfo.ConvertTime(ScheduledStopDate.Value, UKTimezone) : ScheduledStopDate.Value;
                operatorName = $"{ScheduledOperatorsName2} {ScheduledOperatorsName1?.Substring(0, 1)}";
            }
            else if (RequestedStartDate.HasValue && RequestedStopDate.HasValue)
            {
                startDate = convertToLondonLocale ? TimeZoneInfo.ConvertTime(RequestedStartDate.Value, UKTimezone) : RequestedStartDate.Value;
                endDate = convertToLondonLocale ? TimeZoneInfo.ConvertTime(RequestedStopDate.Value, UKTimezone) : RequestedStopDate.Value;
                operatorName = $"{RequestedOperatorsName2} {RequestedOperatorsName1?.Substring(0, 1)}";
            }
            else
                return;

            DisplayStartDate = startDate;
            DisplayStopDate = endDate;
            // Times are taken after any conversion, so they match the displayed dates.
            DisplayStartTime = startDate.TimeOfDay;
            DisplayEndTime = endDate.TimeOfDay;
            DisplayOperatorName = operatorName;
        }

        #region Static API Calls

        /// <summary>
        /// Asks for one calendar day, from 00:00:00 to 23:59:59 of the given date's day part. The
        /// time of day of date is ignored.
        /// </summary>
        public static async Task<List<CalendarScheduler>> GetRemote(DateTime date, string subjectslogid)
        {
            string startDate = date.ToString("yyyy-MM-dd") + " 00:00:00";
            string stopDate = date.ToString("yyyy-MM-dd") + " 23:59:59";
            string url = Globals.ApiUrl + $"Calendar/Filter?subjectslogid={subjectslogid}&startDate={startDate}&stopDate={stopDate}&readDateAsUtc=true";

            try
            {
                return await CloudController.CloudRequest<List<CalendarScheduler>>(url, HttpMethod.Get);
            }
            catch
            {
                // Any failure yields an empty list, which the caller cannot tell apart from a day
                // with no entries.
                return new List<CalendarScheduler>();
            }
        }

        /// <summary>
        /// Sends the whole object as JSON with PUT. Lessonslog is omitted, while public computed
        /// properties are serialized too. Returns null on any exception.
        /// </summary>
        internal async Task<CalendarSchedulerResult> UpdateRemote()
        {
            string url = $"{Globals.ApiUrl}Calendar";

            try
            {
                return await CloudController.CloudRequest<CalendarSchedulerResult>(url, HttpMethod.Put, JObject.FromObject(this).ToString());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Both the scheduled and the executed timestamps come from DisplayStartDate converted to
        /// UTC. The operator sent is ScheduledOperatorsCode. Returns null on any exception.
        /// </summary>
        internal async Task<CalendarSchedulerResult> SetExecuted()
        {
            string url = $"{Globals.ApiUrl}Calendar/Executed?&documentslogid={Documentslogid}&documentslogProgressive={DocumentslogProgressive}" +
                $"&scheduledLessonDateTime=" + DisplayStartDate.ToUniversalTime().ToString("yyyy-MM-dd\\THH:mm:ss") +
                $"&executedLessonDateTime=" + DisplayStartDate.ToUniversalTime().ToString("yyyy-MM-dd\\THH:mm:ss") +
                $"&operatorId={ScheduledOperatorsCode}";

            try
            {
                return await CloudController.CloudRequest<CalendarSchedulerResult>(url, HttpMethod.Get);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The server's answer goes into IsSubscribed. The return value only reports whether the
        /// request succeeded, and on failure IsSubscribed keeps its previous value.
        /// DisplayStartDate is sent as is, without UTC conversion.
        /// </summary>
        public async Task<bool> CheckSubscribed(string subjectlogId)
        {
            string url = Globals.ApiUrl +
                $"Courseslog/Subscribed/{Documentslogid}/{DocumentslogProgressive}?" +
                $"&startDate={DisplayStartDate.ToString("yyyy-MM-dd\\THH:mm:ss")}" +
                $"&subjectslogid={subjectlogId}";

            try
            {
                IsSubscribed = await CloudController.CloudRequest<bool>(url, HttpMethod.Get);
                return true;
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                return false;
            }
        }

        /// <summary>
        /// Sends the display start and stop as the subscription window. Returns null after an
        /// exception, so callers must check for null before reading Success.
        /// </summary>
        public async Task<ApiResult> Subscribe(string subjectlogId)
        {
            string url = Globals.ApiUrl +
                $"Courseslog/Subscribe/{Documentslogid}/{DocumentslogProgressive}?" +
                $"&startDate={DisplayStartDate.ToString("yyyy-MM-dd\\THH:mm:ss")}" +
                $"&stopDate={DisplayStopDate.ToString("yyyy-MM-dd\\THH:mm:ss")}" +
                $"&subjectslogid={subjectlogId}";

            try
            {
                return await CloudController.CloudRequest<ApiResult>(url, HttpMethod.Get);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                return null;
            }
        }

        /// <summary>
        /// Clears the start dates, operator codes and the signed flag, then saves the entry through
        /// UpdateRemote. Stop dates and operator names are kept. The local object stays cleared
        /// even if the save fails or returns null.
        /// </summary>
        public async Task<ApiResult> UnsubscribeLesson()
        {
            ScheduledStartDate = null;
            RequestedStartDate = null;
            ExecutionStartDate = null;
            RequestedOperatorsCode = null;
            ScheduledOperatorsCode = null;
            ExecutionOperatorsCode = null;
            ExecutionSigned = false;

            return await UpdateRemote();
        }

        /// <summary>
        /// Maps HTTP 200 to Success with an empty Message. Any other status gives a fixed failure
        /// message, and an exception gives null. DisplayStartDate is sent as stopdate.
        /// </summary>
        public async Task<ApiResult> UnsubscribeFreeCourseFromChild()
        {
            string url = Globals.ApiUrl +
                $"Courseslog/UnsubscribeFreeCourse/{Documentslogid}/{DocumentslogProgressive}" +
                $"?stopdate={DisplayStartDate.ToString("yyyy-MM-dd\\THH:mm:ss")}";
            try
            {
                var errCode = await CloudController.CloudRequest<HttpStatusCode>(url, HttpMethod.Get);
                return new ApiResult { Success = errCode == HttpStatusCode.OK, Message = errCode == HttpStatusCode.OK ? "" : "Errore disiscrizione corso" };
            }
            catch (Exception e)
            {
                Globals.ManageException(e);

                return null;
            }
        }

        /// <summary>
        /// Same status mapping as UnsubscribeFreeCourseFromChild. It also sends the subject id and
        /// asks for deleteContract=true.
        /// </summary>
        public async Task<ApiResult> UnsubscribeFreeCourseFromParent(string subjectlogId)
        {
            string url = Globals.ApiUrl +
                $"Courseslog/Unsubscribe/{Documentslogid}/{DocumentslogProgressive}" +
                $"?deleteContract=true&stopdate={DisplayStartDate.ToString("yyyy-MM-dd\\THH:mm:ss")}" +
                $"&subjectslogid={subjectlogId}";
            try
            {
                var errCode = await CloudController.CloudRequest<HttpStatusCode>(url, HttpMethod.Get);
                return new ApiResult { Success = errCode == HttpStatusCode.OK, Message = errCode == HttpStatusCode.OK ? "" : "Errore disiscrizione corso" };
            }
            catch (Exception e)
            {
                Globals.ManageException(e);

                return null;
            }
        }

        /// <summary>
        /// Sends the same JSON body as UpdateRemote, but with POST. Returns null on any exception.
        /// </summary>
        internal async Task<CalendarSchedulerResult> CreateRemote()
        {
            string url = $"{Globals.ApiUrl}Calendar";

            try
            {
                return await CloudController.CloudRequest<CalendarSchedulerResult>(url, HttpMethod.Post, JObject.FromObject(this).ToString());
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
