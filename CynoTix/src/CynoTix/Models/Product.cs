/*
 * Fetches a subject's contract documents from the remote API and turns every detail line of every
 * document into a Product with a name, start and stop dates, and an amount.
 * GetBySubjectslogIdRemote sends the request and walks the documents. fromDocumentsdetailslog
 * reads each line's object and monetary JSON payloads. An exception goes to the global handler,
 * and the products built before it are still returned.
 */
using BelriTro.Helpers;
using BelriTro.Services.Cloud;
using IxreLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CynoTix.Models
{
    public class Product
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        public double Amount { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// The subject id is appended to the query string. Each document can yield several
        /// products, one per detail line, in the order the response lists them.
        /// </summary>
        public static async Task<List<Product>> GetBySubjectslogIdRemote(string subjectslogId)
        {
            var url = Globals.ApiUrl + "Documentsdetailslog/SubjectsLogContracts?subjectsLogId=" + subjectslogId;

            var productsList = new List<Product>();

            // An exception from the request or the mapping stops the loops. The list then holds
            // only the lines mapped before it, and is empty if the request itself failed.
            try
            {
                var documents = await CloudController.CloudRequest<List<Documentslog>>(url, HttpMethod.Get);

                foreach (var document in documents)
                {
                    foreach (var document1 in document.DocumentsDetailsLogs)
                    {
                        var product = fromDocumentsdetailslog(document1);

                        productsList.Add(product);
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }

            return productsList;
        }

        /// <summary>
        /// Notes is never set here and stays null. Missing payload fields leave defaults wherever
        /// the JSON helper returns them.
        /// </summary>
        private static Product fromDocumentsdetailslog(Documentsdetailslog document)
        {
            var med = new Product();

            med.Name = DataFunctions.GetJsonFieldValue<string>(document.Objectslogpayload, "ObjectsName1");
            med.StartDate = DataFunctions.GetJsonFieldValue<DateTime>(document.Objectslogpayload, "StartDate");
            // Read as a nullable DateTime, so StopDate stays null when the payload has no stop
            // date.
            med.StopDate = DataFunctions.GetJsonFieldValue<DateTime?>(document.Objectslogpayload, "StopDate");

            // Only the first price entry counts: with prices of 12.5 and 8, Amount is 12.5. With a
            // null or empty Prices list, Amount stays 0.
            var prices = DataFunctions.GetJsonFieldValue<List<JObject>>(document.Monetarypayload, "Prices");
            if (prices != null && prices.Count > 0)
            {
                med.Amount = DataFunctions.GetJsonFieldValue<double>(prices[0], "TotalAmount");
            }

            return med;
        }
    }
}
