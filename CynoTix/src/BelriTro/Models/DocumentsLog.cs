/*
 * Record of a document file attached to a subject, stored through Globals.Db and uploaded to the
 * cloud together with its file. Rows flagged NeedSync are pending. SyncRemote posts those records,
 * uploads each file under its record id, and clears the flags only after all of that succeeds.
 * FilePath is JSON-ignored, while the FileName derived from it is sent. GetCertificatesRemote
 * reads a subject's certificates back from the cloud.
 */
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using IxreLio.Models;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    [Table("DocumentsLog")]
    public class DocumentsLog: BaseModelCynoTix
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public String SubjectsLogId { get; set; }
        public int DocumentsId { get; set; }
        public string Name1 { get; set; }
        private string _filePath;
        /// <summary>
        /// Setting the path also sets FileName to its last segment, or to null for an empty path,
        /// so docs/cert.pdf gives cert.pdf.
        /// </summary>
        [JsonIgnore]
        public string FilePath { 
            get
            {
                return _filePath;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.FileName = null;
                }
                else
                {
                    this.FileName = Path.GetFileName(value);
                }
                _filePath = value; 
            }
        }
        public DateTime CreationDate { get; set; }
        public string FileName { get; set; }
        public string Notes1 { get; set; }
        public Boolean NeedSync { get; set; }

        /// <summary>
        /// Returns FilePath only for .jpg or .png in any letter case, so photo.PNG qualifies while
        /// photo.jpeg gives null.
        /// </summary>
        [Ignore]
        public string ImagePath { 
            get
            {
                if (string.IsNullOrEmpty(FilePath))
                {
                    return null;
                }
                var ext = Path.GetExtension(FilePath);
                return ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || ext.Equals(".png", StringComparison.OrdinalIgnoreCase) ? FilePath : null;
            } 
        }
        public static async Task InitData()
        {
            SQLiteAsyncConnection conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<DocumentsLog>();
        }
        public static async Task<DocumentsLog> GetById(Guid Id)
        {
            var conn = await Globals.Db.GetConnection();
            return await conn.Table<DocumentsLog>().Where(x => x.Id == Id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Returns at most count rows, newest first by CreationDate.
        /// </summary>
        public static async Task<List<DocumentsLog>> GetAll(int count)
        {
            var conn = await Globals.Db.GetConnection();
            return await conn.Table<DocumentsLog>().OrderByDescending(x => x.CreationDate).Take(count).ToListAsync();
        }
        public static async Task<List<DocumentsLog>> FindToSync()
        {
            var conn = await Globals.Db.GetConnection();
            return await conn.Table<DocumentsLog>().Where(x => x.NeedSync == true).ToListAsync();
        }
        public static async Task SetNeedSyncFalse(List<DocumentsLog> synced)
        {
            var conn = await Globals.Db.GetConnection();
            // Clears only the rows sent, so rows added during the upload stay pending.
            foreach (var documentsLog in synced)
                await conn.ExecuteAsync("UPDATE DocumentsLog SET NeedSync = false WHERE Id = ?;", documentsLog.Id);
        }
        public static async Task<List<DocumentsLog>> GetCertificatesRemote(Guid subjectslogId2)
        {
            return await CloudController.CloudRequest<List<DocumentsLog>>(Globals.ApiUrl + "Documentsdetailslog/SubjectsLogCertificates?subjectsLogId2=" + subjectslogId2.ToString(), HttpMethod.Get);
        }
        /// <summary>
        /// Records are posted first, then each file is uploaded under its record's id. An exception
        /// in either step skips SetNeedSyncFalse and returns false, so the whole batch, files
        /// included, is sent again on the next call.
        /// </summary>
        public async static Task<bool> SyncRemote()
        {
            try
            {
                var documentsLogs = await FindToSync();
                if (documentsLogs.Count > 0)
                {
                    await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "DocumentsLogs/Multiple", HttpMethod.Post, JArray.FromObject(documentsLogs).ToString());
                    foreach (var documentsLog in documentsLogs)
                    {
                        // The boolean result of each upload is not checked; only an exception
                        // counts as a failure.
                        await CloudController.UploadFileAsync<bool>(Globals.ApiUrl + "DocumentsLogs/File?id=" + documentsLog.Id.ToString(), documentsLog.FilePath);
                    }
                    await SetNeedSyncFalse(documentsLogs);
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                return false;
            }

            return true;
        }
    }
}
