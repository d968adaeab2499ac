/*
 * Holds a subject's id and two names for autocomplete lists, and fetches such items remotely
 * either by free text or by text among the subjects associated with an operator.
 */
using BelriTro.Services.Cloud;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class SubjectslogAutocompleteItem
    {
        public string Id { get; set; }

        public string Name1 { get; set; }

        public string  Name2 { get; set; }

        /// <summary>
        /// String concatenation treats null as empty, so Name1 "Ann" with a null Name2 gives "Ann "
        /// with a trailing space.
        /// </summary>
        public string FullName => Name1 +" "+ Name2;

        internal static async Task<List<SubjectslogAutocompleteItem>> Autocomplete(string text)
        {
            string url = Globals.ApiUrl + "Subjectslog/Autocomplete?text=" + text;

            try
            {
                return await CloudController.CloudRequest<List<SubjectslogAutocompleteItem>>(url, HttpMethod.Get);
            }
            catch
            {
                return new List<SubjectslogAutocompleteItem>();

            }
        }

        internal static async Task<List<SubjectslogAutocompleteItem>> AutocompleteAssociated(string operatorid, string text)
        {
            // Trim runs before the try, so a null operatorid throws to the caller instead of
            // returning an empty list.
            string url = Globals.ApiUrl + "Subjectslog/AutocompleteAssociated?operatorid=" + operatorid.Trim() + "&text=" + text;

            try
            {
                return await CloudController.CloudRequest<List<SubjectslogAutocompleteItem>>(url, HttpMethod.Get);
            }
            catch
            {
                return new List<SubjectslogAutocompleteItem>();

            }
        }
    }
}
