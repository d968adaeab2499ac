/*
 * Course type record with a numeric id and name, fetched as a full list from the cloud API's
 * CoursesTypes endpoint; no local table is set up for it.
 */
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace BelriTro.Models
{
    public class CoursesTypes: BaseModelCynoTix
    {
        public short Id { get; set; }
        public string Name1 { get; set; }

        public static async Task<List<CoursesTypes>> GetRemote()
        {

            return await CloudController.CloudRequest<List<CoursesTypes>>(Globals.ApiUrl + "CoursesTypes", HttpMethod.Get);
        }
    }
}
