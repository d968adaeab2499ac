/*
 * Loads, saves and deletes a subject's notes, each stored as a document detail row, through the
 * remote API. SaveRemote copies the server's Documentslogid and Progressive back into the note,
 * and DeleteRemote builds its URL from those two values. A note therefore only holds the keys
 * DeleteRemote needs after a successful save.
 */
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class NotesLog : Documentsdetailslog
    {
        public static async Task<List<NotesLog>> GetBySubjectslogIdRemote(string subjectslogId)
        {

            try
            {
                return await CloudController.CloudRequest<List<NotesLog>>(Globals.ApiUrl + $"Documentsdetailslog/SubjectsLogAppNotes?subjectslogid={subjectslogId}", HttpMethod.Get);
            }
            catch (Exception ex)
            {
                // The error is handed to Globals.ManageException, and the method then falls
                // through to return an empty list.
                Globals.ManageException(ex, "");

            }

            return new List<NotesLog>() { };

        }

        internal async Task<bool> SaveRemote()
        {
            var url = Globals.ApiUrl + $"Documentsdetailslog/SubjectsLogAppNotes";
            try
            {
                var json = this.ToJsonString();

                var res = await CloudController.CloudRequest<ApiResult<NotesLog>>(url, HttpMethod.Post, json);
                if (res != null && res.Success)
                {
                    this.Documentslogid = res.Data.Documentslogid;
                    this.Progressive = res.Data.Progressive;
                }

                // True only means no exception was thrown. The keys are copied only when the reply
                // reports Success.
                return true;

            }
            catch { }


            return false;
        }

        internal async Task<bool> DeleteRemote()
        {
            // For example, Progressive 4 ends the path in "/4", after the Guid in its default
            // hyphenated format.
            var url = Globals.ApiUrl + $"Documentsdetailslog/{this.Documentslogid.ToString()}/{this.Progressive.ToString()}";
            try
            {
                var res = await CloudController.CloudRequest<ApiResult<NotesLog>>(url, HttpMethod.Delete);

                return true;

            }
            catch { }


            return false;
        }

    }
}
