/*
 * Builds the medical passport form as groups of entries. On construction it reads
 * config/medicalpassport.json from the public directory, deserializes it into
 * MedicalPassportTicket items and groups them by their Group value into MedicalTicketGroupsList.
 * When the file is missing or cannot be read or parsed, a built-in JSON list of 13 entries is
 * parsed instead, so the groups are filled after construction. UpdateMedicalPassport goes the
 * other way: it flattens the groups into one list and writes it to the same path through a
 * temporary file.
 */
using CynoTix.Models;
using BelriTro.Helpers;
using BelriTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace CynoTix.ViewModels
{
    public class MedicalPassportViewModel : BaseViewModel
    {
        #region "Properties"

        /// <summary>
        /// Holds one group per distinct Group value. Each parse assigns a new collection rather
        /// than adding to the old one.
        /// </summary>
        private ObservableCollection<MedicalPassportTicketGroup> _medicalTicketGroupsList;

        public ObservableCollection<MedicalPassportTicketGroup> MedicalTicketGroupsList
        {
            get { return _medicalTicketGroupsList; }
            set { SetProperty(ref _medicalTicketGroupsList, value); }
        }
        #endregion

        #region "Constructor"

        public MedicalPassportViewModel(){

            InitData();
        }

        #endregion

        #region "Methods"


        /// <summary>
        ///     Initialize data for page
        /// </summary>
        private void InitData()
        {
            // loading json
            if (!LoadMedicalPassportListJson())
            {
                // if not exist or error, create a mock json with data
                SetMedicalPassportListMock();
            }
        }


        /// <summary>
        /// Returns true only when the file exists and parses. A missing file returns false without
        /// logging. Read or parse errors are passed to Globals.ManageException before returning
        /// false, and a false result makes InitData fall back to the built-in list.
        /// </summary>
        private bool LoadMedicalPassportListJson()
        {
            string isoAnamnesiJsonPath = DirectoryHelper.CreatePublicDirectory("config") + "/medicalpassport.json";
            if (System.IO.File.Exists(isoAnamnesiJsonPath))
            {
                try
                {
                    // A file that holds invalid JSON reaches the catch below, because the parse
                    // step rethrows its errors after clearing the list.
                    string jsonContent = System.IO.File.ReadAllText(isoAnamnesiJsonPath);
                    ParseMedicalPassportList(jsonContent);
                    return true;
                }
                catch (Exception ex)
                {
                    Globals.ManageException(ex);
                }
            }
            return false;
        }


        /// <summary>
        /// Once grouped by ParseMedicalPassportList, the 13 built-in entries give
        /// contactsInsurances with 2, personalSituation with 3, diseases with 5 and therapies with
        /// 3.
        /// </summary>
        private void SetMedicalPassportListMock()
        {
            // !!! In caso si volesse gestire un elenco fisso occorre integrare i campi mancanti grazie a quello che si trova nell'ontologia in ISOAnamnesi
            string jsonContent = "[{\"group\":\"contactsInsurances\", \"key\":\"emergencyPerson\", \"maxLength\" : 80 }," +
                            "{\"group\":\"contactsInsurances\", \"key\":\"insurancePolicies\", \"maxLength\" : 160 }," +
                            "{\"group\":\"personalSituation\", \"key\":\"bloodGroup\",  \"maxLength\" : 10 }," +
                            "{\"group\":\"personalSituation\", \"key\":\"allergies\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"personalSituation\", \"key\":\"pregnancy\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"diseases\", \"key\":\"cardiovascularProblems\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"diseases\", \"key\":\"metabolicDiseases\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"diseases\", \"key\":\"geneticDiseases\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"diseases\", \"key\":\"infectiousDiseases\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"diseases\", \"key\":\"lungDiseases\", \"maxLength\" : 160 }," +
                            "{\"group\":\"therapies\", \"key\":\"therapiesInPlace\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"therapies\", \"key\":\"basicVaccinations\",  \"maxLength\" : 160 }," +
                            "{\"group\":\"therapies\", \"key\":\"doneVaccinations\", \"maxLength\" : 160 }" +
                            "]";
            this.ParseMedicalPassportList(jsonContent);
        }

        /// <summary>
        ///     Parse the json content of the medical passport
        /// </summary>
        /// <param name="jsonString">Content of json to parse</param>
        private void ParseMedicalPassportList(string jsonString)
        {
            // Starts as an empty list. If deserialization throws, the finally block groups nothing
            // and MedicalTicketGroupsList becomes an empty collection before the exception
            // continues to the caller.
            List<MedicalPassportTicket> medicalPassportTicketList = new List<MedicalPassportTicket>();
            try
            {
                medicalPassportTicketList = JsonConvert.DeserializeObject<List<MedicalPassportTicket>>(jsonString);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs after a failed parse as well as after a successful one. Only the first
                // entry of each Group creates a MedicalPassportTicketGroup: in the built-in list,
                // the first diseases entry creates that group and the next four are appended to
                // it.
                Dictionary<string, MedicalPassportTicketGroup> groupDictionary = new Dictionary<string, MedicalPassportTicketGroup>();
                foreach (MedicalPassportTicket newTicket in medicalPassportTicketList)
                {
                    if (!groupDictionary.ContainsKey(newTicket.Group)) {
                        groupDictionary.Add(newTicket.Group, new MedicalPassportTicketGroup() { Key = newTicket.Group });
                    }
                    groupDictionary[newTicket.Group].Add(newTicket);
                }
                MedicalTicketGroupsList = new ObservableCollection<MedicalPassportTicketGroup>(groupDictionary.Values);
            }
        }
        #endregion

        public void UpdateMedicalPassport()
        {
            List<MedicalPassportTicket> medicalPassportList = new List<MedicalPassportTicket>();

            // Groups are flattened in their current order, and each group keeps its own entry
            // order. The file stores a flat list, and the Group field of each entry lets the next
            // parse rebuild the groups.
            foreach (MedicalPassportTicketGroup medicalTicketGroup in MedicalTicketGroupsList)
            {
                foreach (MedicalPassportTicket medicalTicket in medicalTicketGroup)
                {
                    medicalPassportList.Add(medicalTicket);
                }
            }
            // apro o creo il nuovo file di configurazione
            string jsonPath = DirectoryHelper.CreatePublicDirectory("config") + "/medicalpassport.json";
            try
            {
                string localConfigJson = JArray.FromObject(medicalPassportList).ToString();
                // The new content goes to a side file first. File.Move throws when the destination
                // already exists, so the old file has to be deleted before the move.
                string tempPath = jsonPath + ".tmp";
                File.WriteAllText(tempPath, localConfigJson);
                if (File.Exists(jsonPath))
                {
                    // The old file is deleted only after the new content has been written.
                    File.Delete(jsonPath);
                }
                File.Move(tempPath, jsonPath);
            }
            catch (Exception ex)
            {
                // Write errors are logged and not rethrown, so the caller gets no result telling
                // it whether saving worked. A leftover .tmp file is overwritten by the next
                // WriteAllText.
                Globals.ManageException(ex);
            }
        }
    }
}
