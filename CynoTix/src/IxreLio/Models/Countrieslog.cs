/*
 * Country list entries, each with a numeric code, a name and a further code, all loaded from the
 * server in one call.
 */
using BelriTro.Services.Cloud;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class Countrieslog
    {
        public int IstatCode { get; set; }
        public string Name1 { get; set; }
        public string AtCode { get; set; }


        #region Static API Calls

        /// <summary>
        /// Any exception returns an empty list rather than null.
        /// </summary>
        internal static async Task<List<Countrieslog>> GetAllRemote()
        {
            var url = Globals.ApiUrl + $"Countrieslog";
            try
            {
                return await CloudController.CloudRequest<List<Countrieslog>>(url, HttpMethod.Get);
            }
            catch
            {
                return new List<Countrieslog>();
            }
        }

        #endregion
    }
}
