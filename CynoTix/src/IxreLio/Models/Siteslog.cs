/*
 * Holds a place record with several codes and two names, and looks places up remotely by search
 * text or by AtCode.
 */
using BelriTro.Services.Cloud;
using System;
namespace IxreLio.Models
{
	public class Siteslog
	{
        public string AtCode { get; set; }

        public string Cap { get; set; }

        public string IstatCode { get; set; }

        public string Name1 { get; set; }

        public string Name2 { get; set; }



        internal static async System.Threading.Tasks.Task<System.Collections.Generic.List<Siteslog>> Autocomplete(string text)
        {

            // The text goes into the query string as given. Any failure returns an empty list, so
            // no results and an error look the same.
            string url = Globals.ApiUrl + "Siteslog/Find?term=" + text;

            try
            {
                return await BelriTro.Services.Cloud.CloudController.CloudRequest<System.Collections.Generic.List<Siteslog>>(url, System.Net.Http.HttpMethod.Get);
            }
            catch
            {
                return new System.Collections.Generic.List<Siteslog>();

            }
        }

        internal static async System.Threading.Tasks.Task<Siteslog> GetByAtCodeRemote(string birthLocalitaCode)
        {

            string url = Globals.ApiUrl + "Siteslog/" + birthLocalitaCode;

            try
            {
                return await BelriTro.Services.Cloud.CloudController.CloudRequest<Siteslog>(url, System.Net.Http.HttpMethod.Get);
            }
            catch
            {
                // Unlike Autocomplete, a failure here gives null, so callers must check for it.
                return null;

            }
        }
    }


}
