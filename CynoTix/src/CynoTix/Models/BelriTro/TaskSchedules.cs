/*
 * Stores scheduled tasks for subject logs in a local SQLite table, decides when each one is due,
 * and keeps the table in step with a cloud API. CheckTask loads every schedule that is not stopped
 * into Globals.TaskSchedules and calls TryRun on each in turn. TryRun checks HaveToRun, saves
 * LastExecution, and then acts by Type. Create and Update stamp Updatedate in UTC, while
 * CreateUpdated and UpdateUpdated keep the stamp already on the object. SyncRemote relies on this
 * to store remote copies with their own stamps before it uploads the local table.
 */
using CynoTix.Services.Database;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using BelriTro.Services.Messaging;
using IxreLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CynoTix.Models.BelriTro
{
    [Table("TaskSchedules")]
    public class TaskSchedules : BaseModelCynoTix
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public Guid Subjectslogid2 { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        public DateTime? LastExecution { get; set; }
        public bool Repeat { get; set; }
        public string Notes1 { get; set; }

        public TaskScheduleType Type { get; set; }

        /// <summary>
        /// UTC stamp that FindToSync compares with lastSync and SyncRemote compares with remote
        /// copies.
        /// </summary>
        public DateTime Updatedate { get; set; }

        /// <summary>
        /// Replaces only the date part of StartDate and keeps its hour, minute and second; the
        /// sub-second part and Kind are not carried over.
        /// </summary>
        [Ignore, JsonIgnore] public DateTime StartDateD { get { return StartDate; } set { StartDate = new DateTime(value.Year, value.Month, value.Day, StartDate.Hour, StartDate.Minute, StartDate.Second); } }
        /// <summary>
        /// Replaces only the time of day, so setting 08:30:15 keeps the day and drops any
        /// milliseconds.
        /// </summary>
        [Ignore, JsonIgnore] public TimeSpan StartTime { get { return StartDate.TimeOfDay; } set { StartDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, value.Hours, value.Minutes, value.Seconds); } }

        /// <summary>
        /// The tasks run one after another, so a slow TryRun delays the rest.
        /// </summary>
        public static async Task CheckTask()
		{
			Globals.TaskSchedules = await FindAllNotStopped();
			foreach (TaskSchedules ts in Globals.TaskSchedules)
				await ts.TryRun();
		}

		/// <summary>
		/// A one-off task is due at StartDate itself, and a repeating task is due at today's date
		/// with StartDate's time of day.
		/// </summary>
		public bool HaveToRun()
		{
			DateTime toRun;
			if (!Repeat)
				toRun = StartDate;
			else
			{
				DateTime start;
				start = DateTime.Now.Date;
				start = start.AddHours(StartDate.Hour);
				start = start.AddMinutes(StartDate.Minute);
				toRun = start.AddSeconds(StartDate.Second);
			}
			if (toRun > DateTime.Now)
				return false;

			// A one-off task that has run already has LastExecution after StartDate, so it never
			// runs twice.
			if (LastExecution != null)
			{
				// The window is 23h59m, so a daily task can fire again at the same clock time. For
				// example, a task set for 08:00 that last ran yesterday at 08:00:05 is due at
				// 08:00 today, because 08:00 today is later than 08:00:05 yesterday.
				if (DateTime.Now > LastExecution.Value.AddHours(24).AddMinutes(-1))
					return toRun > LastExecution;
				return false;
			}

			return true;
		}

		public async Task<bool> TryRun()
		{
			if (!HaveToRun())
				return false;

			// LastExecution is saved before the action, so if sending the message throws, the next
			// check still treats the task as done.
			LastExecution = DateTime.Now;
			await Update();

			if (Type == TaskScheduleType.Warning)
			{
				InstantMessagePayload message = new InstantMessagePayload() { Icon = 3, Message = Notes1 };
				Globals.Ble.SendInstantMessageSubjectslogid2(Subjectslogid2, message);
				return true;
			}

			// Measure tasks only report success here; nothing is sent.
			if (Type == TaskScheduleType.Measure)
			{
				return true;
			}

			return false;
		}

		public static async Task InitData()
			=> await (await GetConnection()).CreateTableAsync<TaskSchedules>();
		
		public override async Task Create()
		{
			Updatedate = DateTime.UtcNow;
			await base.Create();
		}
		/// <summary>
		/// Keeps the incoming Updatedate, so a synced remote row does not look newer than it is.
		/// </summary>
		public async Task CreateUpdated()
		{
			await base.Create();
		}
		public override async Task Update()
		{
			Updatedate = DateTime.UtcNow;
			await base.Update();
		}
		public async Task UpdateUpdated()
		{
			await base.Update();
		}

		public static async Task<List<TaskSchedules>> GetAll()
			=> await (await GetConnection()).Table<TaskSchedules>().ToListAsync();
		public static async Task<List<TaskSchedules>> FindToSync(DateTime lastSync)
			=> await (await GetConnection()).Table<TaskSchedules>().Where(x => x.Updatedate > lastSync).ToListAsync();
		/// <summary>
		/// A schedule is active when it has no StopDate or its StopDate is still ahead of local
		/// time.
		/// </summary>
		public static async Task<List<TaskSchedules>> FindAllNotStopped()
			=> await (await GetConnection()).Table<TaskSchedules>().Where(x => x.StopDate == null || x.StopDate > DateTime.Now).ToListAsync();
		public static async Task<List<TaskSchedules>> GetBySubjectslogId2(Guid subjectslogId2, TaskScheduleType type)
			=> await (await GetConnection()).Table<TaskSchedules>().Where(x => (x.StopDate == null || x.StopDate > DateTime.Now) && x.Subjectslogid2.Equals(subjectslogId2) && x.Type == type).ToListAsync();
		public static async Task<List<TaskSchedules>> GetNotStopped(TaskScheduleType type)
			=> await (await GetConnection()).Table<TaskSchedules>().Where(x => x.Type == type && (x.StopDate == null || x.StopDate > DateTime.Now)).ToListAsync();

		/// <summary>
		/// Errors are reported through Globals.ManageException and give null, which SyncRemote
		/// skips.
		/// </summary>
		public static async Task<List<TaskSchedules>> GetBySubjectslogIdRemote(Guid subjectslogId2, TaskScheduleType type)
		{
			try
			{
				return await CloudController.CloudRequest<List<TaskSchedules>>(Globals.ApiUrl + "TaskSchedules/Multiple" + $"?subjectslogid2={subjectslogId2.ToString()}" + $"&type={type.ToString()}", HttpMethod.Get, null, null);
			}
			catch (Exception ex)
			{
				Globals.ManageException(ex, "");
			}
			return null;
		}
		/// <summary>
		/// Posts the whole list as one JSON array, adding notificationSource only when a source id
		/// is given. Errors are reported and swallowed.
		/// </summary>
		public static async Task Upload(List<TaskSchedules> warningsLogs, string sourceSubjectslogid = null)
		{
			try
			{
				await CloudController.CloudRequest<HttpStatusCode>(Globals.ApiUrl + "TaskSchedules/Multiple" + (sourceSubjectslogid != null ? "?notificationSource=" + sourceSubjectslogid : ""), HttpMethod.Post, JArray.FromObject(warningsLogs).ToString(), null);
			}
			catch (Exception ex)
			{
				Globals.ManageException(ex, "");
			}
		}
		/// <summary>
		/// Gives null when no row has this id, which SyncRemote treats as a new row to insert.
		/// </summary>
		public static async Task<TaskSchedules> FindById(Guid id)
			=> await (await Globals.Db.GetConnection()).Table<TaskSchedules>().Where(wl => wl.Id == id).FirstOrDefaultAsync();

		/// <summary>
		/// For each subject log it fetches remote schedules of the given type. A remote copy with a
		/// newer Updatedate replaces the local row, and an unknown id is inserted; a local row that
		/// is newer or equal is kept. It returns false on any exception.
		/// </summary>
		public static async Task<bool> SyncRemote(TaskScheduleType type, string sourceSubjectslogid = null, bool notificateDb = false)
		{
			try
			{
				List<Subjectslog> subjectLogs = await Subjectslog.GetAll();
				foreach (Subjectslog sl in subjectLogs)
				{
					List<TaskSchedules> devicesRemote = await GetBySubjectslogIdRemote(sl.Id2, type);
					if (devicesRemote != null)
						foreach (var deviceRemote in devicesRemote)
						{
							TaskSchedules device = await FindById(deviceRemote.Id);
							if (device != null)
							{
								if (device.Updatedate < deviceRemote.Updatedate)
									await deviceRemote.UpdateUpdated();
							}
							else
								await deviceRemote.CreateUpdated();
						}
				}

				// Uploads every local row of every type, not only the rows just merged.
				await Upload(await GetAll(), sourceSubjectslogid);

				if (notificateDb)
					Globals.Db.NotificateDbEvent(type == TaskScheduleType.Measure ? DbEventType.SubjectMeasurementsTaskInserted : DbEventType.SubjectAusweisungTaskInserted, 0d);
			}
			catch (Exception ex)
			{
				Globals.ManageException(ex, "");
				return false;
			}
			return true;
		}
	}
}
