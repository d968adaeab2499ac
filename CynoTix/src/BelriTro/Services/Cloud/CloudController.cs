/*
 * Static HTTP helpers for a cloud API: downloading a file to disk, posting one or more files as
 * multipart form data, and sending GET, POST, PUT or DELETE requests. Responses are returned as a
 * status code, a raw string or a JSON-deserialized object. Each call first checks for internet
 * access and builds a fresh HttpClient. The upload and request methods prefix relative URLs with
 * Globals.ApiUrl and add a "company" header from the logged-in user. They return default(T) on a
 * 404 and pass any exception to Globals.ManageException before rethrowing it.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.IO;
using BelriTro.Services.Database;
using IxreLio.Models;

namespace BelriTro.Services.Cloud
{
    class CloudController
    {
        /// <summary>
        /// Throws if there is no internet access or the status is anything but 200 OK; otherwise
        /// any existing file at destFilePath is replaced with the downloaded bytes. Unlike the
        /// other methods, it uses fileUrl unchanged, sends no company header and does not call
        /// Globals.ManageException.
        /// </summary>
        public static async Task DownloadFileAsync(string fileUrl, string destFilePath)
        {


            if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                throw new Exception(CynoTix.assets.resources.Languages.not_connected);


            HttpClient httpClient = new HttpClient();


            using (HttpResponseMessage httpResponse = await httpClient.GetAsync(fileUrl))
            {
                if (httpResponse.StatusCode != System.Net.HttpStatusCode.OK)
                    throw new Exception(CynoTix.assets.resources.Languages.file_download_error + httpResponse.StatusCode.ToString());

                var bytes = await httpResponse.Content.ReadAsByteArrayAsync();

                if (bytes != null)
                {
                    if (File.Exists(destFilePath))
                        File.Delete(destFilePath);

                    File.WriteAllBytes(destFilePath, bytes);
                }
            }

            httpClient.Dispose();

        }


        /// <summary>
        /// Wraps the single path in a list, so the file is sent under the part name "file" rather
        /// than "file0".
        /// </summary>
        public static async Task<T> UploadFileAsync<T>(string sUrl, string filePath, string content = null, List<KeyValuePair<string, string>> formContent = null)
        {
            return await UploadFileAsync<T>(sUrl, new List<string>() { filePath }, content, formContent);
        }

        /// <summary>
        /// Builds a multipart form from an optional "content" text part, one text part per
        /// formContent pair named by its Key, and one stream part per file. It then posts the form
        /// and maps the response the same way CloudRequest does.
        /// </summary>
        public static async Task<T> UploadFileAsync<T>(string sUrl, List<string> filePaths, string content = null, List<KeyValuePair<string, string>> formContent = null)
        {
            var returnObj = default(T);

            try
            {
                if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                    throw new Exception(CynoTix.assets.resources.Languages.not_connected);


                MultipartFormDataContent multiForm = new MultipartFormDataContent();

                if (!string.IsNullOrEmpty(content))
                    multiForm.Add(new StringContent(content), "content");

                if (formContent != null)
                    foreach (KeyValuePair<string, string> keyValue in formContent)
                    {
                        multiForm.Add(new StringContent(keyValue.Value), keyValue.Key);
                    }

                // A lone file goes under "file"; several files are numbered, e.g. three paths give
                // parts "file0", "file1" and "file2", each with its own file name.
                if (filePaths.Count == 1)
                {
                    FileStream fileStream = File.OpenRead(filePaths[0]);
                    multiForm.Add(new StreamContent(fileStream), "file", Path.GetFileName(filePaths[0]));
                }
                else
                {
                    for (int i = 0; i < filePaths.Count; i++)
                    {
                        FileStream fileStream = File.OpenRead(filePaths[i]);
                        multiForm.Add(new StreamContent(fileStream), "file" + i, Path.GetFileName(filePaths[i]));
                    }
                }

                // A URL whose first four characters are "http" is used as given; anything else is
                // treated as relative, e.g. "/users" becomes Globals.ApiUrl + "/users".
                var fullUrl = sUrl.Substring(0, 4).Equals("http") ? sUrl : Globals.ApiUrl + sUrl;

                HttpClient httpClient = new HttpClient();
                var oLoggedUser = await Subjectslog.FindLoggedUser();
                // With no logged-in user this header value is null, whereas CloudRequest falls
                // back to "default".
                httpClient.DefaultRequestHeaders.Add("company", oLoggedUser?.DbCompany);
                var httpResponseMessage = await httpClient.PostAsync(fullUrl, multiForm);
                httpClient.Dispose();

                // This check runs before the HttpStatusCode branch, so even a caller asking for
                // the status code gets default(T), which is 0, rather than NotFound.
                if (httpResponseMessage.StatusCode.Equals(System.Net.HttpStatusCode.NotFound))
                    return returnObj;

                // When T is HttpStatusCode, every status other than 404, failures included, is
                // returned without reading the body or throwing.
                if (typeof(T) == typeof(System.Net.HttpStatusCode))
                    return (T)Convert.ChangeType(httpResponseMessage.StatusCode, typeof(T));

                // Any other non-success status becomes an exception whose message ends with the
                // URL as it was passed in.
                if (!httpResponseMessage.IsSuccessStatusCode)
                    throw new Exception(CynoTix.assets.resources.Languages.CloudRequest_unsuccess_return_code_for_url_ + sUrl + "***");

                string strResult = await httpResponseMessage.Content.ReadAsStringAsync();

                // When T is string, the raw body is returned unparsed; for every other T the body
                // is parsed as JSON.
                if (typeof(T) == typeof(string))
                    return (T)Convert.ChangeType(strResult, typeof(T));

                try
                {
                    returnObj = JsonConvert.DeserializeObject<T>(strResult);
                }
                catch (Exception vEx)
                {
                    // A parse failure is rewrapped with the raw body, so the logged message shows
                    // what the server sent.
                    throw new Exception("CloudRequest deserialize " + strResult + " - " + vEx.Message);
                }
                return returnObj;
            }
            catch (Exception vEx)
            {
                // Every failure, including those raised inside this try, is reported with the URL
                // and then rethrown to the caller.
                var sMsgInfo = "sUrl = " + sUrl;
                Globals.ManageException(vEx, sMsgInfo);
                throw vEx;
            }
        }

        /// <summary>
        /// Sends one request with the given verb and a 15-second timeout, then maps the response
        /// like UploadFileAsync. It returns default(T) on a 404 and the status code when T is
        /// HttpStatusCode, and throws on other failures. Otherwise it returns the raw body when T
        /// is string and the JSON-deserialized body for any other T.
        /// </summary>
        public static async Task<T> CloudRequest<T>(string sUrl, HttpMethod method, string content = null, List<KeyValuePair<string, string>> formContent = null)
        {
            var returnObj = default(T);

            try
            {
                if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                    throw new Exception(CynoTix.assets.resources.Languages.not_connected);

                HttpClientHandler clientHandler = new HttpClientHandler();

                HttpClient httpClient = new HttpClient(clientHandler);
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var oLoggedUser = await Subjectslog.FindLoggedUser();
                // Every request carries a company header; "default" is sent when no user is logged
                // in or the user has no company value.
                httpClient.DefaultRequestHeaders.Add("company", oLoggedUser?.DbCompany ?? "default");
                HttpResponseMessage httpResponseMessage;

                var fullUrl = sUrl.Substring(0, 4).Equals("http") ? sUrl : Globals.ApiUrl + sUrl;

                // Only GET, POST, PUT and DELETE are handled; any other verb throws before a
                // request is sent.
                if (method == HttpMethod.Get)
                {
                    httpResponseMessage = await httpClient.GetAsync(fullUrl);
                }
                else if (method == HttpMethod.Post)
                {
                    HttpContent cont;

                    // When formContent is given, the body is URL-encoded and content is ignored;
                    // otherwise content is sent as a UTF-8 JSON body.
                    if (formContent != null)
                        cont = new FormUrlEncodedContent(formContent);
                    else
                        cont = new StringContent(content, Encoding.UTF8, "application/json");

                    httpResponseMessage = await httpClient.PostAsync(fullUrl, cont);
                }
                else if (method == HttpMethod.Put)
                {
                    // PUT always sends content as JSON; formContent is used only for POST.
                    httpResponseMessage = await httpClient.PutAsync(fullUrl, new StringContent(content, Encoding.UTF8, "application/json"));
                }
                else if (method == HttpMethod.Delete)
                {
                    httpResponseMessage = await httpClient.DeleteAsync(fullUrl);
                }
                else
                    throw new Exception(CynoTix.assets.resources.Languages.CloudRequest_method_non_allowed);

                // The response body is buffered by default, so it can still be read below after
                // the client is disposed.
                httpClient.Dispose();
                if (httpResponseMessage.StatusCode.Equals(System.Net.HttpStatusCode.NotFound))
                    return returnObj;


                if (typeof(T) == typeof(System.Net.HttpStatusCode))
                    return (T)Convert.ChangeType(httpResponseMessage.StatusCode, typeof(T));

                // Unlike the upload path, the error message also carries the request content.
                if (!httpResponseMessage.IsSuccessStatusCode)
                    throw new Exception(CynoTix.assets.resources.Languages.CloudRequest_unsuccess_return_code_for_url_ + sUrl + "*** content:***" + content + "***");

                string strResult = await httpResponseMessage.Content.ReadAsStringAsync();

                if (typeof(T) == typeof(string))
                    return (T)Convert.ChangeType(strResult, typeof(T));

                try
                {
                    returnObj = JsonConvert.DeserializeObject<T>(strResult);
                }
                catch (Exception vEx)
                {
                    throw new Exception("CloudRequest deserialize " + strResult + " - " + vEx.Message);
                }
                return returnObj;
            }
            catch (Exception vEx)
            {

                // Timeouts and connectivity failures land here too, and are logged with the URL,
                // verb and content on separate lines before being rethrown.
                var sMsgInfo = string.Format("sUrl = {0} \r\nmethod = {1}\r\ncontent = {2}", sUrl, method, content);
                Globals.ManageException(vEx, sMsgInfo);
                throw vEx;

            }
        }
    }
}
