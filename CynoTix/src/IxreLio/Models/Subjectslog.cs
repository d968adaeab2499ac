/*
 * Keeps a subject's record in a local SQLite table and mirrors it to a remote API. The structured
 * parts of the record are held in memory as JObject or JArray properties that SQLite ignores.
 * WriteJsonFields flattens them into compact string columns before each local Create or Update,
 * and ReadJsonFields rebuilds them after each local query, deriving DbCompany and IsAnonymous on
 * the way. Remote calls go through CloudController with Globals.ApiUrl; most catch exceptions,
 * pass them to Globals.ManageException and return false or null. The logged-in user is cached in a
 * static field that ResetLoggedUser clears, and SyncRemote merges newer server copies into local
 * rows before uploading every local row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using CynoTix.Services;
using BelriTro.Models.Base;

using BelriTro.Models;
using Newtonsoft.Json.Linq;
using BelriTro.Helpers;
using BelriTro.Services.Cloud;
using System.Net.Http;
using Acr.UserDialogs;
using CynoTix.Models;

namespace IxreLio.Models
{
    /// <summary>
    /// One row per subject, keyed locally by the Guid Id2, while the string Id is what the remote
    /// endpoints receive in their URLs and bodies.
    /// </summary>
    [Table("Subjectslog")]

    public class Subjectslog : BaseModelCynoTix
    {
        /// <summary>
        /// AppRole values that FindLoggedUser and GetLinkedUsers filter on. Because a short
        /// defaults to 0, a row whose AppRole was never set counts as the logged user.
        /// </summary>
        public const short LOGGED_USER = 0;
        public const short LINKED_USER = 1;
        public const string ADMINISTRATOR_USER = "0000000000000000";


        /// <summary>
        /// Text key used by FetchById and sent in every remote URL here; it is also what FullName
        /// shows for anonymous subjects.
        /// </summary>
        public string Id { get; set; }

        [PrimaryKey]
        public Guid Id2 { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Gender { get; set; }
        public DateTime? Birthdate { get; set; }

        /// <summary>
        /// Each string column marked JsonIgnore is what SQLite stores, while its [Ignore] JObject
        /// or JArray twin is what Json.NET sends and receives. WriteJsonFields and ReadJsonFields
        /// copy between the two.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string LoginpayloadString { get; set; }

        [Ignore]
        public JObject Loginpayload { get; set; }

        [Ignore]
        public JObject Birthpayload { get; set; }

        [Ignore]
        public JObject BioPayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string BioPayloadString { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string BirthpayloadString { get; set; }

        [Ignore]
        public JArray Referencepayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ReferencepayloadString { get; set; }

        [Ignore]
        public JArray Residencepayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ResidencepayloadString { get; set; }

        [Ignore]
        public JArray Companypayload { get; set; }

        public DateTime? Deleted { get; set; }
        public DateTime Updatedate { get; set; }
        public string Updateoperatorslogid { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string CompanypayloadString { get; set; }

        [Ignore]
        public JObject Menupayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string MenupayloadString { get; set; }

        [Ignore]
        public JObject Dashboardpayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string DashboardpayloadString { get; set; }

        [Ignore]
        public JObject Administrativepayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string AdministrativepayloadString { get; set; }

        [Ignore]
        public JArray Rolespayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string RolespayloadString { get; set; }

        [Ignore]
        public JObject Rulespayload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string RulespayloadString { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string PrivacyPayloadString { get; set; }
        /// <summary>
        /// Stored locally but left out of JSON, so a copy fetched from the server arrives with
        /// AppRole 0. SyncRemote copies the local value onto it for that reason.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public short AppRole { get; set; }

        /// <summary>
        /// Lives inside Birthpayload under the same key rather than in a column of its own, so it
        /// reaches SQLite only through BirthpayloadString on the next WriteJsonFields. The setter
        /// replaces Birthpayload with whatever AddJsonField returns.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [Ignore]
        public Int32 BirthCountriesCode
        {
            get => DataFunctions.GetJsonFieldValue<Int32>(this.Birthpayload, "BirthCountriesCode");
            set => this.Birthpayload = DataFunctions.AddJsonField(this.Birthpayload, "BirthCountriesCode",value);
        }

        /// <summary>
        /// Stored the same way as BirthCountriesCode; IsIncomplete requires it only when the
        /// country code is 100.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [Ignore]
        public string BirthLocalitaCode
        {
            get => DataFunctions.GetJsonFieldValue<string>(this.Birthpayload, "BirthLocalitaCode");
            set => this.Birthpayload = DataFunctions.AddJsonField(this.Birthpayload, "BirthLocalitaCode", value);
        }

        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public string Notes1 { get; set; }
        public string Notes2 { get; set; }

        public short Ontologiesid { get; set; }

        //NonDb
        public string FullName => IsAnonymous ? Id : Name1+" "+Name2;

        /// <summary>
        /// Set true on subjects fetched by GetByDoctor and GetByDoctorWithMeasures; those methods
        /// do not save them locally.
        /// </summary>
        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsVolatile { get; set; }

        /// <summary>
        /// Only ReadJsonFields sets this, from the Anonymous field of Administrativepayload. An
        /// instance built from JSON or in code stays false until it is read back from SQLite, and
        /// while true FullName shows Id instead of the names.
        /// </summary>
        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsAnonymous { get; private set; }

        /// <summary>
        /// Persisted only as PrivacyPayloadString and never serialized to JSON, so a server copy
        /// has it null; SyncRemote keeps the local dictionary.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [Ignore]
        public Dictionary<string, PrivacyItem> Privacy { get; set; }

        /// <summary>
        /// Set by ReadJsonFields from the first Companypayload entry; left unchanged when
        /// Companypayload is null or empty.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [Ignore]
        public string DbCompany { get; set; }

        /// <summary>
        /// Maps a CompaniesLogId to a database name, with unlisted ids falling back to "default".
        /// For example, 6 gives "company02", while 7 gives "default".
        /// </summary>
        public Dictionary<int, string> CompanyDbMapping = new Dictionary<int, string>
        {
            { 0, "default" },
            { 1, "default" },
            { 6, "company02" },
            { 11, "company03" },
            { 8, "company04" },
            { 9, "company05" },
            { 10, "company06" },
        };

        /// <summary>
        /// Builds a compact view that holds the whole References array but only the last Residence
        /// entry. The Residence key is absent when Residencepayload is null or empty, and no other
        /// payload is included.
        /// </summary>
        public JObject ToJsonPayload()
        {
            JObject jsonPayload = new JObject();

            jsonPayload.Add("Name1", Name1);
            jsonPayload.Add("Name2", Name2);
            jsonPayload.Add("Birthdate", Birthdate);
            jsonPayload.Add("Gender", Gender);
            jsonPayload.Add("References", Referencepayload);

            if (Residencepayload != null && Residencepayload.Count > 0)
            {
                jsonPayload.Add("Residence", Residencepayload[Residencepayload.Count - 1]);
            }
            return jsonPayload;
        }

        /// <summary>
        /// The null-conditional Trim returns null rather than throwing when BioPayload has no
        /// Doctor value.
        /// </summary>
        public string GetDoctor()
        {
            return DataFunctions.GetJsonFieldValue<string>(BioPayload, "Doctor")?.Trim();
        }

        /// <summary>
        /// Only years and months enter the result, so days are ignored. Without a Birthdate the age
        /// is 0.
        /// </summary>
        public double GetAgeInDecimal()
        {
            if (!Birthdate.HasValue) return 0;
            // Each month adds a twelfth of a year: born in November 1990, checked in March 2024,
            // gives about 33.3.
            return DateTime.Now.Year + ((DateTime.Now.Month - 1) / 12.0) - (Birthdate.Value.Year + ((Birthdate.Value.Month - 1) / 12.0));
        }

        /// <summary>
        /// True when any required identity field is missing: either name, the reference with
        /// ontology id 903, the birth date, or a non-zero BirthCountriesCode, plus
        /// BirthLocalitaCode when that code is 100. Country and locality are read from
        /// Birthpayload, so on a loaded row ReadJsonFields must already have run.
        /// </summary>
        public bool IsIncomplete()
        {
            string SSN = GetReference(903); //SSN
            return string.IsNullOrEmpty(this.Name1) || string.IsNullOrEmpty(this.Name2) ||
                    string.IsNullOrEmpty(SSN) || 
                    !this.Birthdate.HasValue || this.BirthCountriesCode == 0 || (this.BirthCountriesCode == 100 && string.IsNullOrEmpty(this.BirthLocalitaCode));
        }

        /// <summary>
        /// Shared by every caller of FindLoggedUser. Edits made through the returned instance are
        /// seen by later callers until ResetLoggedUser clears it.
        /// </summary>
        static Subjectslog _loggedUser;

        /// <summary>
        /// Queries only while the cache is empty. When no row has AppRole LOGGED_USER the cache
        /// stays null, so the next call queries again.
        /// </summary>
        public static async Task<Subjectslog> FindLoggedUser()
        {
            if (_loggedUser == null)
            {
                _loggedUser = await (await Globals.Db.GetConnection()).Table<Subjectslog>().Where(sl => sl.AppRole == LOGGED_USER).FirstOrDefaultAsync();
                _loggedUser?.ReadJsonFields();
            }

            return _loggedUser;
        }

        /// <summary>
        /// Returns the rows with AppRole LINKED_USER and their JSON fields rebuilt; an empty list
        /// is returned as is.
        /// </summary>
        public async Task<List<Subjectslog>> GetLinkedUsers()
        {
            List<Subjectslog> linkedUsers = await (await Globals.Db.GetConnection()).Table<Subjectslog>().Where(sl => sl.AppRole == LINKED_USER).ToListAsync();
            if (linkedUsers == null || linkedUsers.Count == 0)
            {
                return linkedUsers;
            }
            else
            {
                foreach(Subjectslog user in linkedUsers)
                {
                    user.ReadJsonFields();
                }
            }
            return linkedUsers;
        }

        /// <summary>
        /// Loads every local row and rebuilds each one's in-memory payloads, so callers can use the
        /// JObject properties directly.
        /// </summary>
        public static async Task<List<Subjectslog>> GetAll()
        {
            var lst = await (await Globals.Db.GetConnection()).Table<Subjectslog>().ToListAsync();
            foreach (var model in lst)
            {
                model.ReadJsonFields();
            }
            return lst;
        }

        /// <summary>
        /// Looks up by the primary key and rebuilds the JSON fields; returns null when no row
        /// matches.
        /// </summary>
        public static async Task<Subjectslog> FetchById2(Guid id2)
        {
            var data = await (await Globals.Db.GetConnection()).Table<Subjectslog>().Where(sl => sl.Id2 == id2).FirstOrDefaultAsync();
            if (data == null)
            {
                return null;
            }
            data.ReadJsonFields();

            return data;
        }

        /// <summary>
        /// Same as FetchById2 but matches the string Id, returning the first match or null.
        /// </summary>
        public static async Task<Subjectslog> FetchById(string id)
        {
            var data = await(await Globals.Db.GetConnection()).Table<Subjectslog>().Where(sl => sl.Id.Equals(id)).FirstOrDefaultAsync();
            if(data == null)
            {
                return null;
            }
            data.ReadJsonFields();
            
            return data;
        }

        /// <summary>
        /// WriteJsonFields must run before base.Create, or the string columns would not carry the
        /// current payloads and in-memory edits would be lost. An unset Updateoperatorslogid
        /// defaults to the subject's own Id, and Updatedate is stamped in UTC for FindToSync to
        /// compare against.
        /// </summary>
        public override async Task Create()
        {
            if (this.Updateoperatorslogid == null)
                this.Updateoperatorslogid = this.Id;

            WriteJsonFields();
            this.Updatedate = DateTime.UtcNow;

            await base.Create();
        }

        /// <summary>
        /// Same order as Create: payloads are flattened and Updatedate restamped before the row is
        /// saved.
        /// </summary>
        public override async Task Update()
        {
            WriteJsonFields();
            this.Updatedate = DateTime.UtcNow;

            await base.Update();
        }

        /// <summary>
        /// Saves like Update but keeps the existing Updatedate. SyncRemote depends on this, so a
        /// server copy saved here keeps the server's timestamp rather than taking the local
        /// clock's.
        /// </summary>
        public async Task UpdateUpdated()
        {
            WriteJsonFields();
            await base.Update();
        }

        /// <summary>
        /// A null in-memory payload writes a null column, so clearing a JObject clears the stored
        /// value. Privacy is converted to a JObject first, so its keys become property names.
        /// </summary>
        void WriteJsonFields()
        {
            LoginpayloadString = Loginpayload?.ToString(Newtonsoft.Json.Formatting.None);
            BioPayloadString = BioPayload?.ToString(Newtonsoft.Json.Formatting.None);
            BirthpayloadString = Birthpayload?.ToString(Newtonsoft.Json.Formatting.None);
            ReferencepayloadString = Referencepayload?.ToString(Newtonsoft.Json.Formatting.None);
            ResidencepayloadString = Residencepayload?.ToString(Newtonsoft.Json.Formatting.None);
            CompanypayloadString = Companypayload?.ToString(Newtonsoft.Json.Formatting.None);
            MenupayloadString = Menupayload?.ToString(Newtonsoft.Json.Formatting.None);
            DashboardpayloadString = Dashboardpayload?.ToString(Newtonsoft.Json.Formatting.None);
            AdministrativepayloadString = Administrativepayload?.ToString(Newtonsoft.Json.Formatting.None);
            RolespayloadString = Rolespayload?.ToString(Newtonsoft.Json.Formatting.None);
            RulespayloadString = Rulespayload?.ToString(Newtonsoft.Json.Formatting.None);
            PrivacyPayloadString = Privacy == null ? null : JObject.FromObject(Privacy).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Reverse of WriteJsonFields: a null or empty string gives a null payload, and a malformed
        /// string makes Parse throw up to the caller of the query method.
        /// </summary>
        void ReadJsonFields()
        {
            Loginpayload = string.IsNullOrEmpty(LoginpayloadString) ? null : JObject.Parse(LoginpayloadString);
            BioPayload = string.IsNullOrEmpty(BioPayloadString) ? null : JObject.Parse(BioPayloadString);
            Birthpayload = string.IsNullOrEmpty(BirthpayloadString) ? null : JObject.Parse(BirthpayloadString);
            Referencepayload = string.IsNullOrEmpty(ReferencepayloadString) ? null : JArray.Parse(ReferencepayloadString);
            Residencepayload = string.IsNullOrEmpty(ResidencepayloadString) ? null : JArray.Parse(ResidencepayloadString);
            Companypayload = string.IsNullOrEmpty(CompanypayloadString) ? null : JArray.Parse(CompanypayloadString);
            Menupayload = string.IsNullOrEmpty(MenupayloadString) ? null : JObject.Parse(MenupayloadString);
            Dashboardpayload = string.IsNullOrEmpty(DashboardpayloadString) ? null : JObject.Parse(DashboardpayloadString);
            Administrativepayload = string.IsNullOrEmpty(AdministrativepayloadString) ? null : JObject.Parse(AdministrativepayloadString);
            Rolespayload = string.IsNullOrEmpty(RolespayloadString) ? null : JArray.Parse(RolespayloadString);
            Rulespayload = string.IsNullOrEmpty(RulespayloadString) ? null : JObject.Parse(RulespayloadString);
            Privacy = string.IsNullOrEmpty(PrivacyPayloadString) ? null :
                 JObject.Parse(PrivacyPayloadString).ToObject<Dictionary<string, PrivacyItem>>();

            // Only the first company entry decides the database, and that entry is cast to JObject
            // before its CompaniesLogId is read.
            if (Companypayload != null && Companypayload.Count > 0)
            {
                int company = DataFunctions.GetJsonFieldValue<int>((JObject)Companypayload[0], "CompaniesLogId");
                DbCompany = CompanyDbMapping.ContainsKey(company) ? CompanyDbMapping[company] : "default";
            }

            // Recomputed on every read, so it follows the latest stored Administrativepayload.
            IsAnonymous = DataFunctions.GetJsonFieldValue<bool>(Administrativepayload, "Anonymous");
        }

        /// <summary>
        /// References and Residence are not read back even though ToJsonPayload writes them. A
        /// missing key leaves its field null, and Id, Id2 and every payload keep their defaults.
        /// </summary>
        public static Subjectslog FromJsonPayload(JObject jsonPayload)
        {
            // Reads the keys ToJsonPayload writes.
            return new Subjectslog()
            {
                Name1 = jsonPayload.ContainsKey("Name1") ? jsonPayload.Value<string>("Name1") : null,
                Name2 = jsonPayload.ContainsKey("Name2") ? jsonPayload.Value<string>("Name2") : null,
                Birthdate = jsonPayload.ContainsKey("Birthdate") ? jsonPayload.Value<DateTime>("Birthdate") : (DateTime?)null,
                Gender = jsonPayload.ContainsKey("Gender") ? jsonPayload.Value<string>("Gender") : null,
            };
        }

        /// <summary>
        /// Decision order: no Loginpayload gives false; an EmailValidationDate key gives true even
        /// if emailtoken is also present; an emailtoken key alone gives false; neither key gives
        /// true.
        /// </summary>
        public bool IsEmailValidate()
        {
            if (Loginpayload == null) return false;

            if (Loginpayload.ContainsKey("EmailValidationDate")) return true;
            if(Loginpayload.ContainsKey("emailtoken"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no catch, so a failed request throws to the caller; inside SyncRemote such a failure
        /// ends the whole sync.
        /// </summary>
        public static async Task<Subjectslog> GetRemote(string id)
        {
            return await CloudController.CloudRequest<Subjectslog>(Globals.ApiUrl + "Subjectslog/" + id, HttpMethod.Get, null);
        }

        /// <summary>
        /// Calls the GetByDoctor endpoint with this subject's Id and flags each returned subject as
        /// volatile. Any exception is reported and gives null.
        /// </summary>
        public async Task<List<Subjectslog>> GetByDoctor()
        {
            try
            {
                var result = await CloudController.CloudRequest<List<Subjectslog>>(Globals.ApiUrl + "Subjectslog/GetByDoctor?subjectslogid=" + this.Id, HttpMethod.Get, null);

                foreach (var subject in result)
                {
                    subject.IsVolatile = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return null;
            }
        }

        /// <summary>
        /// Returns the server's ApiResult carrying a Guid, or null after reporting any exception.
        /// </summary>
        public async Task<ApiResult<System.Guid>> AutoLogin()
        {
            try
            {
                return await CloudController.CloudRequest<ApiResult<System.Guid>>(Globals.ApiUrl + "Subjectslog/Autologin?subjectslogid=" + this.Id, HttpMethod.Get, null);

            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return null;
            }
        }

        /// <summary>
        /// Each entry's Subjectslog is flagged volatile, and each item in its LastMeasures gets
        /// ReadJsonFields; entries whose LastMeasures is null are skipped.
        /// </summary>
        public async Task<List<SubjectslogWithLastMeasures>> GetByDoctorWithMeasures()
        {
            try
            {
                var result = await CloudController.CloudRequest<List<SubjectslogWithLastMeasures>>(Globals.ApiUrl + "Subjectslog/GetByDoctorWithMeasures?subjectslogid=" + this.Id, HttpMethod.Get, null);

                foreach (var subject in result)
                {
                    subject.Subjectslog.IsVolatile = true;
                    if(subject.LastMeasures != null)
                    {
                        foreach (var measures in subject.LastMeasures)
                        {
                            measures.ReadJsonFields();
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return null;
            }
        }

        /// <summary>
        /// Returns the server's string response for the URL-escaped Id, or null after reporting a
        /// failure.
        /// </summary>
        public async Task<string> DownloadMedicalPassport()
        {
            try
            {
                return await CloudController.CloudRequest<string>(Globals.ApiUrl + "Subjectslogs/MedicalPassport?id=" + Uri.EscapeDataString(this.Id), HttpMethod.Get, null);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return null;
            }
        }

        /// <summary>
        /// Sends the Contract value from Loginpayload. A non-empty returned path is passed to
        /// AppConfig.ParseContractConfig before returning true. An empty path gives false, and any
        /// exception, including one from a null Loginpayload, is reported and gives false.
        /// </summary>
        public async Task<bool> RegisterContract()
        {
            try
            {
                string pathFile = await CloudController.CloudRequest<string>(Globals.ApiUrl + "AppconfigLog/Appregister?subjectsLogId=" + Id + "&code=" + Uri.EscapeDataString(Loginpayload.Value<string>("Contract")), HttpMethod.Get, null);

                if (string.IsNullOrEmpty(pathFile)) return false;
                await Globals.AppConfig.ParseContractConfig(pathFile);
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Posts the whole object as JSON. Only a successful result empties the local Subjectslog
        /// table, and an unsuccessful result is returned untouched so the caller can read it.
        /// Exceptions are reported under the tag Register and give null.
        /// </summary>
        public async Task<SubjectsLogResult> Register()
        {
            try
            {
                var result = await CloudController.CloudRequest<SubjectsLogResult>(Globals.ApiUrl + "Subjectslog/RegisterWeb", HttpMethod.Post, this.ToJsonString());

                if (!result.Success) return result;

                await Globals.Db.Truncate("Subjectslog");

                return result;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Register");
                return null;
            }
        }

        /// <summary>
        /// Posts a JSON body with this Id and the token and returns the server's bool, or false on
        /// any exception.
        /// </summary>
        public async Task<bool> ValidateToken(string Token)
        {
            try
            {
                return await CloudController.CloudRequest<bool>(Globals.ApiUrl + "Subjectslog/ValidateApp", HttpMethod.Post,
                    new JObject
                    {
                        { "subjectslogId", Id },
                        { "token", Token },
                    }.ToString());
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Asks the server to send a new SMS code to the escaped phone number; false on any
        /// exception.
        /// </summary>
        public async Task<bool> NewToken(string phone)
        {
            try
            {
                return await CloudController.CloudRequest<bool>(Globals.ApiUrl + "Subjectslog/SendNewSMSCode?id=" + this.Id + "&newPhone=" + Uri.EscapeDataString(phone), HttpMethod.Get, null);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Creates the Subjectslog table from the mapped columns; it has to exist before any query
        /// in this class runs.
        /// </summary>
        public static async Task InitData()
        {
            await (await Globals.Db.GetConnection()).CreateTableAsync<Subjectslog>();
        }



        /// <summary>
        /// Unlike most calls here it has no catch, so network or parse errors reach the caller.
        /// </summary>
        public static async Task<SubjectsLogResult> LoginWeb(LoginModel loginModel)
        {
            string url = Globals.ApiUrl + "Subjectslog/LoginWeb";
            JObject jsonPayload = JObject.FromObject(loginModel);

            return await CloudController.CloudRequest<SubjectsLogResult>(url, HttpMethod.Post, jsonPayload.ToString());
        }

        /// <summary>
        /// Returns the server's bool for the escaped email, or false after reporting a failure.
        /// </summary>
        public static async Task<bool> PasswordRecovery(string email)
        {
            try
            {
                return await CloudController.CloudRequest<bool>(Globals.ApiUrl + "Subjectslog/PasswordRecovery?email=" + Uri.EscapeDataString(email), HttpMethod.Get, null);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// On failure returns an unsuccessful ApiResult carrying the exception message instead of
        /// null, so callers can always read Success.
        /// </summary>
        public static async Task<ApiResult> ResendActivation(string email)
        {
            try
            {
                return await CloudController.CloudRequest<ApiResult>(Globals.ApiUrl + "Subjectslog/NewEmailToken", HttpMethod.Post,
                    new JObject
                    {
                        { "email", email },
                    }.ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return new ApiResult { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// Linear scan that returns the Value of the first entry whose OntologiesId matches, or
        /// null when the array is missing or has no match. For [{OntologiesId:5, Value:"a"}],
        /// GetReference(5) gives "a" and GetReference(6) gives null.
        /// </summary>
        public string GetReference(short ontologiesid)
        {
            if (this.Referencepayload == null) return null;

            foreach (JObject reference in this.Referencepayload)
            {
                if (reference.Value<short>("OntologiesId") == ontologiesid)
                {
                    return reference.Value<string>("Value");
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites the first matching entry in place, otherwise appends a new one with a null
        /// Notes1, creating the array when it is missing. The change stays in memory until Create
        /// or Update runs WriteJsonFields.
        /// </summary>
        public void SetReference(short ontologiesid, string value)
        {
            if (this.Referencepayload == null) this.Referencepayload = new JArray();

            foreach (JObject reference in this.Referencepayload)
            {
                if (reference.Value<short>("OntologiesId") == ontologiesid)
                {
                    reference["Value"] = value;
                    return;
                }
            }

            JObject referenceItem = new JObject
            {
                { "OntologiesId", ontologiesid },
                { "Value", value },
                { "Notes1", null },
            };

            this.Referencepayload.Add(referenceItem);
        }

        /// <summary>
        /// Only builds the remote image URL from Id; no request is made.
        /// </summary>
        public string GetProfileImageUrl()
        {
            return Globals.ApiUrl + "Subjectslog/Image?id=" + this.Id;
        }

        public async Task<bool> SendProfileImage(string imageUrl)
        {
            return true;
        }

        /// <summary>
        /// Like SetReference, this changes BioPayload in memory only until the next Create or
        /// Update.
        /// </summary>
        public void SetBioParam(string paramName, object paramValue)
        {
            this.BioPayload = DataFunctions.AddJsonField(BioPayload, paramName, paramValue);
        }

        public T GetBioParam<T>(string param)
        {
            return DataFunctions.GetJsonFieldValue<T>(BioPayload, param);
        }


        /// <summary>
        /// Returns rows whose Updatedate is after lastSync. Create and Update stamp it in UTC,
        /// while UpdateUpdated leaves it alone, so rows merged from the server keep the server's
        /// time.
        /// </summary>
        public static async Task<List<Subjectslog>> FindToSync(DateTime lastSync)
        {
            List<Subjectslog> result = await (await GetConnection()).Table<Subjectslog>().Where((s) => s.Updatedate > lastSync).ToListAsync();
            foreach (var item in result)
            {
                item.ReadJsonFields();
            }
            return result;
        }

        /// <summary>
        /// PUT of the whole object. The returned status is not checked, so true means only that no
        /// exception occurred.
        /// </summary>
        public async Task<bool> UpdateRemote()
        {
            try
            {
                await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "Subjectslog", HttpMethod.Put, this.ToJsonString());
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Works in two phases: first a per-subject pull that replaces local rows when the server
        /// copy is newer, then one bulk upload of every local row. Any exception stops the work and
        /// returns false, while rows already merged stay saved.
        /// </summary>
        public static async Task<bool> SyncRemote()
        {
            try
            {
                // This load gives the instances that are walked for the per-subject merge.
                List<Subjectslog> subjectslogcol = await Subjectslog.GetAll();

                foreach (var subjectLocal in subjectslogcol)
                {
                    Subjectslog subjectFromServer = await Subjectslog.GetRemote(subjectLocal.Id);

                    if (subjectFromServer != null && subjectFromServer.Updatedate > subjectLocal.Updatedate)
                    {
                        // Neither value is sent in JSON, so the server copy arrives without them;
                        // without AppRole the saved row would default to 0 and count as the logged
                        // user.
                        subjectFromServer.Privacy = subjectLocal.Privacy;
                        subjectFromServer.AppRole = subjectLocal.AppRole;
                        await subjectFromServer.UpdateUpdated();
                    }
                }

                // Dropped so FindLoggedUser reloads a row that may just have been replaced,
                // instead of returning the stale instance.
                ResetLoggedUser();
                // Loaded after the merge, so the bulk upload below sends the newer server copies
                // just saved, not the local rows they replaced.
                List<Subjectslog> subjectsFromLocal = await GetAll();
                //update from local
                await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "Subjectslog/Multiple", HttpMethod.Post, JArray.FromObject(subjectsFromLocal).ToString());

            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// POST of the whole object. True means only that no exception occurred.
        /// </summary>
        public async Task<bool> CreateRemote()
        {
            try
            {
                await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "Subjectslog", HttpMethod.Post, this.ToJsonString());
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }


        /// <summary>
        /// Saves locally first, which also restamps Updatedate, so the local change stays even if
        /// the rest fails. Without a "privacy" config value the upload is skipped and false is
        /// returned; a failed upload is only reported and still returns true.
        /// </summary>
        public async Task<bool> UpdatePrivacy(Dictionary<string, PrivacyItem> privacyItems)
        {
            this.Privacy = privacyItems;
            await this.Update();

            string privacyOntologyId = await Globals.AppConfig.GetValue<string>("privacy");
            if (string.IsNullOrEmpty(privacyOntologyId)) return false;
            try
            {
                await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "Subjectslog/PrivacyItems?id=" + this.Id + "&ontologiesid=" + privacyOntologyId,
                            HttpMethod.Post, JObject.FromObject(privacyItems).ToString());
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }
            return true;
        }
        
        /// <summary>
        /// Replaces Privacy in memory only, so Update must be called afterwards to keep it. Returns
        /// false when the "privacy" config value is missing or the request fails.
        /// </summary>
        public async Task<bool> DownloadPrivacy()
        {
            try
            {
                string privacyOntologyId = await Globals.AppConfig.GetValue<string>("privacy");
                if (string.IsNullOrEmpty(privacyOntologyId)) return false;

                Privacy = await CloudController.CloudRequest<Dictionary<string, PrivacyItem>>(Globals.ApiUrl + "Subjectslog/PrivacyItems?id=" + this.Id + "&ontologiesid=" + privacyOntologyId,
                        HttpMethod.Get, null);

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// A null dictionary fails and an empty one passes, since the only other failure is a
        /// mandatory item whose Value is false.
        /// </summary>
        public bool IsPrivacyValid()
        {
            if (this.Privacy == null) return false;
            foreach (var privacyItem in this.Privacy.Values)
            {
                if (privacyItem.Mandatory && privacyItem.Value == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Named after Id2, not Id, so the file name does not depend on the text key. The directory
        /// comes from DirectoryHelper.CreatePublicDirectory.
        /// </summary>
        public string LocalProfileImagePath()
        {
            string profileImageFileName = "profile_" + this.Id2.ToString() + ".jpg";
            return DirectoryHelper.CreatePublicDirectory("pictures") + "/" + profileImageFileName;
        }

        void ToUpperCase()
        {
            Id = Id?.ToUpper();
            Name1 = Name1?.ToUpper();
            Name2 = Name2?.ToUpper();
        }

        /// <summary>
        /// Has no catch, so a failure reaches the caller; the local row is not touched here.
        /// </summary>
        public async Task DeleteRemote()
        {
            await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "Subjectslog/" + this.Id, HttpMethod.Delete, null);
        }

        /// <summary>
        /// Call after local rows change so the next FindLoggedUser re-queries instead of returning
        /// the cached instance.
        /// </summary>
        public static void ResetLoggedUser() => _loggedUser = null;
    }
}
