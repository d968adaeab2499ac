/*
 * Survey definition fetched from the server as a list of sections, each holding display text, an
 * icon, a weight, a Multiple flag and its answer items. Items carry a numeric Value and a Checked
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTro.Services.Cloud;
using Xamarin.Forms;

namespace CynoTix.Models.IxreLio
{
    public class PollSectionItem
    {
        public Int32 Item { get; set; }
        public String Title { get; set; }
        public String Description { get; set; }

        public Double Value { get; set; }
        public Boolean Checked { get; set; }
    }

    public class PollSectionsLog
    {
        public Int32 Section { get; set; }

        public String Icon { get; set; }
        public String Title { get; set; }
        public String Description { get; set; }

        public Double Weight { get; set; }
        public Boolean Multiple { get; set; }

        public List<PollSectionItem> Items { get; set; }

        /// <summary>
        /// Sends a GET to Globals.ApiUrl plus "Companieslog/survey" and deserializes the body into
        /// the section list.
        /// </summary>
        public static async Task<List<PollSectionsLog>> GetRemote()
        {
            try
            {
                return await CloudController.CloudRequest<List<PollSectionsLog>>(Globals.ApiUrl + "Companieslog/survey", System.Net.Http.HttpMethod.Get);
            }
            catch (Exception ex)
            {
                // Any request or parse failure is passed to the app-wide handler instead of
                // propagating to the caller.
                Globals.ManageException(ex);
            }


            // Reached only after an exception, so a failed fetch yields an empty list.
            return new List<PollSectionsLog>();
        }
    }
}
