// Stand-in for the app's backend REST API: the endpoints under /api/ that the
// app calls. Transport as CloudController expects it: `string` endpoints answer raw text, `bool`
// endpoints JSON true/false, objects the JSON the app posted (PascalCase, enums as integers), 404
// for "nothing" (the client's default(T)).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CynoTix.Server
{
    public static class Api
    {
        // SubjectsLogResultErrorTypes, in the app's order.
        const int NO_ERROR = 0, DNI_USED = 1, EMAIL_USED = 2, EMAIL_EMPTY = 3, PASSWORD_EMPTY = 4, NOT_FOUND = 5, EXCEPTION = 6, EMAIL_NOTVERIFIED = 7;
        static readonly string[] ErrorText =
        {
            null, "Tax code already used.", "Email address already used.", "Email address empty.", "Password empty.",
            "No user found with these credentials.", "Error.", "Email address not verified.",
        };

        static readonly Random Rnd = new Random();

        static IResult Json(JToken t) =>
            t == null ? Results.NotFound() : Results.Content(t.ToString(Formatting.None), "application/json");

        static IResult Raw(string text) => Results.Content(text ?? "", "text/plain; charset=utf-8");

        static IResult Bool(bool b) => Json(new JValue(b));

        static IResult Ok() => Results.Ok();

        static JArray Array(IEnumerable<JObject> rows) => new JArray(rows);

        static async Task<JToken> Body(HttpRequest r)
        {
            string text = await new StreamReader(r.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
        }

        static string Q(HttpContext c, string key) => c.Request.Query[key].ToString().Trim();

        static DateTime? QDate(HttpContext c, string key) => Store.Date(new JValue(Q(c, key)));

        static string Str(JToken t) => Store.Str(t);

        static bool Same(JToken a, string b) => Store.Same(a, b);

        // A doctor's patients: the subjects whose Doctor is the doctor, the doctor (their own Doctor) left out.
        static IEnumerable<JObject> Patients(Store s, string doctor) =>
            s.Where("subjects", u => Same(u["BioPayload"]?["Doctor"], doctor) && !Same(u["Id"], doctor));

        static string BaseUrl(HttpContext c) => c.Request.Scheme + "://" + c.Request.Host + "/";

        static string Token() => Guid.NewGuid().ToString("N");

        static JObject Result(int error, JObject subject = null, string message = null) => new JObject
        {
            { "Success", error == NO_ERROR },
            { "Message", message ?? ErrorText[error] },
            { "ErrorType", error },
            { "Subjectslog", subject },
        };

        static JObject ApiResult(bool success, string message = null, JToken data = null)
        {
            var r = new JObject { { "Success", success }, { "Message", message } };
            if (data != null) r["Data"] = data;
            return r;
        }

        /// <summary>The app's rule (Subjectslog.IsEmailValidate).</summary>
        static bool EmailVerified(JObject subject)
        {
            if (!(subject["Loginpayload"] is JObject lp)) return false;
            if (lp.ContainsKey("EmailValidationDate")) return true;
            return !lp.ContainsKey("emailtoken");
        }

        static void ActivationMail(Store s, HttpContext c, JObject subject)
        {
            string email = Str(subject["Loginpayload"]?["Email"]);
            string token = Str(subject["Loginpayload"]?["emailtoken"]);
            s.Send("==== MAIL to " + email + " ====\n" +
                   "Subject: CynoTix account activation\n" +
                   "Open this link to activate your account:\n" +
                   BaseUrl(c) + "api/Subjectslog/VerifyEmail?token=" + token + "\n" +
                   "token: " + token + "\n" +
                   "==== END MAIL ====");
        }

        static string ContractConfig(Store s, HttpContext c, string code)
        {
            JObject contract = string.IsNullOrEmpty(code) ? null : s.Find("contracts", "Code", code);
            return contract?["Config"]?.ToString(Formatting.None).Replace("{baseUrl}", BaseUrl(c));
        }

        /// <summary>Sends a clientEvent of that type (no payload) to the subject, if connected.</summary>
        static async Task Notify(HttpContext c, Store s, string subjectId, string type)
        {
            if (string.IsNullOrEmpty(subjectId) || s.EventType(type) < 0) return;
            var hub = c.RequestServices.GetRequiredService<IHubContext<EventsHub>>();
            await EventsHub.Relay(s, hub.Clients, "clientEvent", EventsHub.Event(s.EventType(type), subjectId, subjectId, null));
        }

        static IEnumerable<JObject> Since(IEnumerable<JObject> rows, DateTime? lastSync, string dateKey = "Updatedate") =>
            lastSync == null ? rows : rows.Where(r => Store.Date(r[dateKey]) > lastSync);

        public static void Map(WebApplication app, Store s)
        {
            RouteGroupBuilder api = app.MapGroup("/api");
            app.MapGet("/pages/{name}", (string name) =>
                s.Map("pages")[name] == null ? Results.NotFound() : Results.Content(Str(s.Map("pages")[name]), "text/html; charset=utf-8"));

            // ---------------- 2.1 Subjectslog ----------------
            api.MapPost("/Subjectslog/LoginWeb", async (HttpContext c) =>
            {
                var b = await Body(c.Request) as JObject;
                string email = Str(b?["Email"]);
                string password = b?.Value<string>("Password");
                if (string.IsNullOrEmpty(email)) return Json(Result(EMAIL_EMPTY));
                if (string.IsNullOrEmpty(password)) return Json(Result(PASSWORD_EMPTY));
                JObject u = s.SubjectByEmail(email);
                if (u == null || u["Loginpayload"]?.Value<string>("Password") != password) return Json(Result(NOT_FOUND));
                if (!EmailVerified(u)) return Json(Result(EMAIL_NOTVERIFIED));
                return Json(Result(NO_ERROR, u));
            });

            api.MapPost("/Subjectslog/RegisterWeb", async (HttpContext c) =>
            {
                var u = await Body(c.Request) as JObject;
                var lp = u?["Loginpayload"] as JObject;
                string email = Str(lp?["Email"]);
                string id = Str(u?["Id"]);
                if (string.IsNullOrEmpty(email)) return Json(Result(EMAIL_EMPTY));
                if (string.IsNullOrEmpty(lp.Value<string>("Password"))) return Json(Result(PASSWORD_EMPTY));
                if (string.IsNullOrEmpty(id)) return Json(Result(EXCEPTION, null, "Tax code empty."));
                if (s.Subject(id) != null) return Json(Result(DNI_USED));
                if (s.SubjectByEmail(email) != null) return Json(Result(EMAIL_USED));
                lp.Remove("EmailValidationDate");
                lp["emailtoken"] = Token();
                u["Updatedate"] = DateTime.UtcNow;
                s.List("subjects").Add(u);
                return Json(Result(NO_ERROR, u)); // the app asks for the activation mail next (NewEmailToken)
            });

            api.MapPost("/Subjectslog/NewEmailToken", async (HttpContext c) =>
            {
                var b = await Body(c.Request) as JObject;
                JObject u = s.SubjectByEmail(Str(b?["email"]));
                if (u == null) return Json(ApiResult(false, "Email address not found."));
                if (EmailVerified(u)) return Json(ApiResult(false, "Email address already verified."));
                u["Loginpayload"]["emailtoken"] = Token();
                ActivationMail(s, c, u);
                return Json(ApiResult(true));
            });

            api.MapGet("/Subjectslog/VerifyEmail", (HttpContext c) =>
            {
                string token = Q(c, "token");
                JObject u = string.IsNullOrEmpty(token) ? null : s.Where("subjects", x => Same(x["Loginpayload"]?["emailtoken"], token)).FirstOrDefault();
                if (u == null) return Results.NotFound("Unknown or used activation token.");
                var lp = (JObject)u["Loginpayload"];
                lp.Remove("emailtoken");
                lp["EmailValidationDate"] = DateTime.UtcNow;
                u["Updatedate"] = DateTime.UtcNow;
                s.Save();
                return Raw("Email address " + Str(lp["Email"]) + " verified: you can sign in now.");
            });

            api.MapGet("/Subjectslog/PasswordRecovery", (HttpContext c) =>
            {
                JObject u = s.SubjectByEmail(Q(c, "email"));
                if (u == null) return Bool(false);
                string token = Token();
                s.Map("passwordTokens")[token] = Str(u["Id"]);
                s.Send("==== MAIL to " + Str(u["Loginpayload"]["Email"]) + " ====\n" +
                       "Subject: CynoTix password recovery\n" +
                       "Open this link to get a new password:\n" +
                       BaseUrl(c) + "api/Subjectslog/ResetPassword?token=" + token + "\n" +
                       "token: " + token + "\n" +
                       "==== END MAIL ====");
                return Bool(true);
            });

            api.MapGet("/Subjectslog/ResetPassword", (HttpContext c) =>
            {
                JObject tokens = s.Map("passwordTokens");
                string token = Q(c, "token");
                JObject u = tokens[token] == null ? null : s.Subject(Str(tokens[token]));
                if (u == null) return Results.NotFound("Unknown or used token.");
                tokens.Remove(token);
                string password = Rnd.Next(100000, 999999).ToString() + "Aa!";
                u["Loginpayload"]["Password"] = password;
                u["Updatedate"] = DateTime.UtcNow;
                s.Save();
                return Raw("Your new password: " + password);
            });

            api.MapGet("/Subjectslog/SendNewSMSCode", (HttpContext c) =>
            {
                string id = Q(c, "id"), phone = Q(c, "newPhone");
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(phone)) return Bool(false);
                string code = Rnd.Next(100000, 999999).ToString();
                s.Map("smsCodes")[id] = new JObject { { "Code", code }, { "Phone", phone } };
                s.Send("==== SMS to " + phone + " ====\nCynoTix verification code: " + code + "\n==== END SMS ====");
                return Bool(true);
            });

            api.MapPost("/Subjectslog/ValidateApp", async (HttpContext c) =>
            {
                var b = await Body(c.Request) as JObject;
                string id = Str(b?["subjectslogId"]);
                JObject codes = s.Map("smsCodes");
                if (id == null || codes[id] == null || Str(codes[id]["Code"]) != Str(b["token"])) return Bool(false);
                codes.Remove(id);
                return Bool(true);
            });

            api.MapPost("/Subjectslog/Multiple", async (HttpContext c) =>
            {
                foreach (JObject u in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                    s.Upsert("subjects", u, true, "Id");
                return Ok();
            });

            api.MapPost("/Subjectslog/Appsinfo", async (HttpContext c) =>
            {
                if (!(await Body(c.Request) is JObject info)) return Results.BadRequest();
                s.Upsert("appsinfo", info, false, "AppLoginId");
                return Ok();
            });

            api.MapGet("/Subjectslog/PrivacyItems", (HttpContext c) =>
            {
                string id = Q(c, "id"), ontology = Q(c, "ontologiesid");
                JToken items = s.Map("userPrivacy")[id]?[ontology] ?? s.Map("privacyItems")[ontology];
                return items == null ? Results.NotFound() : Json(JToken.Parse(items.ToString(Formatting.None).Replace("{baseUrl}", BaseUrl(c))));
            });

            api.MapPost("/Subjectslog/PrivacyItems", async (HttpContext c) =>
            {
                string id = Q(c, "id"), ontology = Q(c, "ontologiesid");
                if (!(await Body(c.Request) is JObject items) || string.IsNullOrEmpty(id)) return Results.BadRequest();
                if (!(s.Map("userPrivacy")[id] is JObject mine)) s.Map("userPrivacy")[id] = mine = new JObject();
                mine[ontology] = items;
                return Ok();
            });

            api.MapPost("/Subjectslog/Image", async (HttpContext c) =>
            {
                IFormFileCollection files = (await c.Request.ReadFormAsync()).Files;
                if (files.Count == 0) return Bool(false);
                s.Files["subjects/" + Q(c, "id")] = await Bytes(files[0]);
                return Bool(true);
            });

            api.MapGet("/Subjectslog/Image", (HttpContext c) =>
                s.Files.TryGetValue("subjects/" + Q(c, "id"), out byte[] b) ? Results.File(b, "image/jpeg") : Results.NotFound());

            api.MapPost("/Subjectslog/File", async (HttpContext c) =>
            {
                foreach (IFormFile f in (await c.Request.ReadFormAsync()).Files)
                    s.Files[Q(c, "folder") + "/" + Q(c, "id") + "/" + f.FileName] = await Bytes(f);
                return Ok();
            });

            api.MapGet("/Subjectslog/GetByDoctor", (HttpContext c) =>
                Json(Array(Patients(s, Q(c, "subjectslogid")).Select(WithoutPassword))));

            api.MapGet("/Subjectslog/GetByDoctorWithMeasures", (HttpContext c) =>
                Json(new JArray(Patients(s, Q(c, "subjectslogid")).Select(u =>
                {
                    string id2 = Str(u["Id2"]);
                    JArray last = Array(s.Where("measuresLogs", m => Same(m["SubjectslogId2"], id2))
                        .GroupBy(m => Str(m["MeasuresId"]))
                        .Select(g => g.OrderBy(m => Store.Date(m["TimeStampId"])).Last()));
                    JObject hr = s.Where("measuresLimits", l => Same(l["SubjectslogId2"], id2) && Same(l["MeasuresId"], "4"))
                        .OrderBy(l => l.Value<int>("WorkoutsId")).FirstOrDefault();
                    return new JObject
                    {
                        { "Subjectslog", WithoutPassword(u) }, { "LastMeasures", last }, { "HRLimit", hr },
                        { "SignalRConnected", EventsHub.IsConnected(s, Str(u["Id"])) },
                    };
                }))));

            api.MapGet("/Subjectslog/Autologin", (HttpContext c) =>
                Json(s.Subject(Q(c, "subjectslogid")) == null ? ApiResult(false, "Unknown user.") : ApiResult(true, null, Guid.NewGuid().ToString())));

            api.MapGet("/Subjectslog/AutocompleteAssociated", (HttpContext c) =>
                Json(Autocomplete(s.Where("subjects", u => Same(u["BioPayload"]?["Doctor"], Q(c, "operatorid"))), Q(c, "text"))));

            api.MapGet("/Subjectslog/Autocomplete", (HttpContext c) =>
                Json(Autocomplete(s.List("subjects").OfType<JObject>(), Q(c, "text"))));

            api.MapGet("/Subjectslog/{id}", (string id) => Json(s.Subject(id)));

            api.MapPost("/Subjectslog", async (HttpContext c) =>
            {
                if (!(await Body(c.Request) is JObject u) || string.IsNullOrEmpty(Str(u["Id"]))) return Results.BadRequest();
                s.Upsert("subjects", u, false, "Id");
                return Ok();
            });

            api.MapPut("/Subjectslog", async (HttpContext c) =>
            {
                if (!(await Body(c.Request) is JObject u) || string.IsNullOrEmpty(Str(u["Id"]))) return Results.BadRequest();
                s.Upsert("subjects", u, false, "Id");
                return Ok();
            });

            api.MapDelete("/Subjectslog/{id}", (string id) =>
            {
                JObject u = s.Subject(id);
                if (u == null) return Results.NotFound();
                u.Remove();
                return Ok();
            });

            // ---------------- 2.2 AppconfigLog ----------------
            api.MapGet("/AppconfigLog/Appconfig", (HttpContext c) =>
                Raw(ContractConfig(s, c, Str(s.Subject(Q(c, "subjectsLogId"))?["Loginpayload"]?["Contract"]))));

            api.MapGet("/AppconfigLog/Appregister", (HttpContext c) => Raw(ContractConfig(s, c, Q(c, "code"))));

            api.MapPost("/AppconfigLog/LogError", async (HttpContext c) =>
            {
                JToken b = await Body(c.Request);
                s.List("errorLogs").Add(new JObject { { "Subjectslogid", Q(c, "subjectsLogId") }, { "Date", DateTime.UtcNow }, { "Log", b } });
                Console.WriteLine("  error log from " + Q(c, "subjectsLogId") + ": " + (Str(b?["text"]) ?? "").Split('\n')[0]);
                return Json(ApiResult(true));
            });

            // ---------------- 2.3 Documents ----------------
            api.MapGet("/Documentsdetailslog/SWVersion", (HttpContext c) => Raw(Str(s.Map("swVersion")[Q(c, "platform")])));

            api.MapGet("/Documentsdetailslog/SubjectsLogContracts", (HttpContext c) =>
                Json(Array(s.Where("documents", d => Same(d["Subjectslogid"], Q(c, "subjectsLogId"))))));

            api.MapGet("/Documentsdetailslog/SubjectsLogAppNotes", (HttpContext c) =>
                Json(Array(s.Where("notes", n => Same(n["Subjectslogid"], Q(c, "subjectslogid"))))));

            api.MapPost("/Documentsdetailslog/SubjectsLogAppNotes", async (HttpContext c) =>
            {
                if (!(await Body(c.Request) is JObject n)) return Results.BadRequest();
                if (Str(n["Documentslogid"]) == null || Guid.Parse(Str(n["Documentslogid"])) == Guid.Empty)
                    n["Documentslogid"] = Guid.NewGuid();
                if (n.Value<long?>("Progressive").GetValueOrDefault() == 0)
                    n["Progressive"] = s.Where("notes", x => Same(x["Documentslogid"], Str(n["Documentslogid"])))
                        .Select(x => x.Value<long>("Progressive")).DefaultIfEmpty(0).Max() + 1;
                n["Updatedate"] = DateTime.UtcNow;
                return Json(ApiResult(true, null, s.Upsert("notes", n, false, "Documentslogid", "Progressive")));
            });

            api.MapDelete("/Documentsdetailslog/{documentslogid}/{progressive}", (string documentslogid, string progressive) =>
            {
                JObject n = s.Where("notes", x => Same(x["Documentslogid"], documentslogid) && Same(x["Progressive"], progressive)).FirstOrDefault();
                if (n == null) return Json(ApiResult(false, "Note not found."));
                n.Remove();
                return Json(ApiResult(true, null, n));
            });

            api.MapPost("/Documentslog/SignatureResponse", async (HttpContext c) =>
            {
                IFormCollection form = await c.Request.ReadFormAsync();
                var response = JObject.Parse(form["content"].ToString());
                var names = new JArray();
                foreach (IFormFile f in form.Files)
                {
                    s.Files["signatures/" + Str(response["Documentslogid"]) + "/" + f.FileName] = await Bytes(f);
                    names.Add(f.FileName);
                }
                response["Files"] = names;
                s.List("signatureResponses").Add(response);
                return Ok();
            });

            api.MapGet("/Documentslog/DownloadReport", (HttpContext c) => FileOr404(s, "reports/" + Q(c, "filename")));

            // The operator's side of a signature request (no app endpoint, so outside /api/):
            // POST /operator/SignatureRequest?subjectslogid=ID[&documentslogid=G] makes the report of
            // the subject's documents and sends the connected user a requestSignature with one text
            // to sign per document and per document detail.
            app.MapPost("/operator/SignatureRequest", async (HttpContext c) =>
            {
                string id = Q(c, "subjectslogid"), doc = Q(c, "documentslogid");
                JObject request;
                await s.Gate.WaitAsync();
                try
                {
                    JObject u = s.Subject(id);
                    List<JObject> docs = s.Where("documents", d => Same(d["Subjectslogid"], id) && (doc == "" || Same(d["Id"], doc))).ToList();
                    if (u == null || docs.Count == 0) return Results.NotFound("No documents of that subject.");
                    var texts = new List<string>();
                    foreach (JObject d in docs)
                    {
                        texts.Add("I, " + Store.FullName(u) + " (" + id + "), accept the contract \"" + Str(d["Name1"]) + "\", total " + d.Value<double?>("TotalAmount") + " EUR.");
                        foreach (JObject x in (d["DocumentsDetailsLogs"] as JArray ?? new JArray()).OfType<JObject>())
                            texts.Add("I accept \"" + Str(x["Objectslogpayload"]?["ObjectsName1"]) + "\" from " + Store.Date(x["Objectslogpayload"]?["StartDate"])?.ToString("dd/MM/yyyy")
                                + " to " + Store.Date(x["Objectslogpayload"]?["StopDate"])?.ToString("dd/MM/yyyy") + ".");
                    }
                    string file = "signature_" + Str(docs[0]["Id"]) + "_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + ".pdf";
                    s.Files["reports/" + file] = Pdf(new[] { "CynoTix - documents to sign", "", }.Concat(texts));
                    request = new JObject
                    {
                        { "Documentslogid", docs[0]["Id"] }, { "Progressive", 1 }, { "Subjectslogid", id }, { "SubjectslogidResponse", id },
                        { "Messages", new JArray(texts) }, { "SignaturePaths", new JArray() }, { "ReportType", "pdf" }, { "ReportFilename", file },
                    };
                    s.List("signatureRequests").Add(request);
                    s.Save();
                }
                finally { s.Gate.Release(); }
                await EventsHub.Send(s, c.RequestServices.GetRequiredService<IHubContext<EventsHub>>().Clients, "requestSignature", id, request);
                return Json(request);
            });

            api.MapPost("/DocumentsLogs/Multiple", async (HttpContext c) =>
            {
                foreach (JObject d in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                    s.Upsert("documentsLogs", d, false, "Id");
                return Ok();
            });

            api.MapPost("/DocumentsLogs/File", async (HttpContext c) =>
            {
                JObject d = s.Find("documentsLogs", "Id", Q(c, "id"));
                IFormFileCollection files = (await c.Request.ReadFormAsync()).Files;
                if (d == null || files.Count == 0) return Bool(false);
                s.Files["documents/" + Q(c, "id") + "/" + files[0].FileName] = await Bytes(files[0]);
                return Bool(true);
            });

            // ---------------- 2.4 Certificateslog ----------------
            api.MapGet("/Certificateslog/Subjectslog", (HttpContext c) =>
                Json(Array(s.Where("certificates", x => Same(x["Subjectslogid"], Q(c, "subjectsLogId"))))));

            api.MapPost("/Certificateslog", async (HttpContext c) =>
            {
                IFormCollection form = await c.Request.ReadFormAsync();
                var cert = JObject.Parse(form["content"].ToString());
                if (form.Files.Count > 0)
                {
                    string name = Str(cert["Documentslogid"]) + "_" + Path.GetFileName(form.Files[0].FileName);
                    s.Files["certificates/" + name] = await Bytes(form.Files[0]);
                    cert["FileName"] = name;
                }
                cert.Remove("FilePath");
                cert.Remove("LocalImage");
                s.Upsert("certificates", cert, false, "Documentslogid", "Progressive");
                return Ok();
            });

            // An edit: the stored certificate the body names takes the body's fields and keeps its file.
            api.MapPut("/Certificateslog", async (HttpContext c) =>
            {
                if (!(await Body(c.Request) is JObject cert)) return Results.BadRequest();
                JObject old = s.Where("certificates", x => Same(x["Documentslogid"], Str(cert["Documentslogid"])) && Same(x["Progressive"], Str(cert["Progressive"]))).FirstOrDefault();
                if (old == null) return Bool(false);
                cert["FileName"] = old["FileName"];
                cert.Remove("FilePath");
                cert.Remove("LocalImage");
                s.Upsert("certificates", cert, false, "Documentslogid", "Progressive");
                return Bool(true);
            });

            api.MapGet("/Certificateslog/Preview", (HttpContext c) => FileOr404(s, "certificates/" + Q(c, "filename")));
            api.MapGet("/Certificateslog/Doc", (HttpContext c) => FileOr404(s, "certificates/" + Q(c, "filename")));

            // ---------------- 2.5 Badgeslog ----------------
            api.MapGet("/Badgeslog/AccessBySubjectslogid", (HttpContext c) =>
            {
                string id = Q(c, "subjectslogid");
                JObject u = s.Subject(id);
                if (u == null) return Results.NotFound();
                DateTime when = QDate(c, "timestamp") ?? DateTime.Now;
                DateTime? certificate = s.Where("certificates", x => Same(x["Subjectslogid"], id)).Select(x => Store.Date(x["StopDate"])).Max();
                List<JObject> contracts = s.Where("documents", d => Same(d["Subjectslogid"], id)).ToList();
                var details = contracts.SelectMany(d => (d["DocumentsDetailsLogs"] as JArray ?? new JArray()).OfType<JObject>()
                    .Select(x => (Doc: d, Stop: Store.Date(x["Objectslogpayload"]?["StopDate"])))).OrderBy(x => x.Stop).ToList();
                double unpaid = contracts.Sum(d => d.Value<double?>("TotalAmount").GetValueOrDefault() - d.Value<double?>("TotalAmountPayed").GetValueOrDefault());
                // A contract may sell a number of entries ("AccessCount"); each entry granted uses one.
                long? remaining = contracts.Select(d => d.Value<long?>("AccessCount")).FirstOrDefault(x => x != null)
                    - s.Where("accessEvents", e => Same(e["Subjectslogid"], id) && (int)e["AccessResultOntologiesid"] == 2701).Count();
                bool granted = certificate > when && details.Count > 0 && details.Last().Stop > when && unpaid <= 0 && (remaining == null || remaining > 0);
                var access = new JObject
                {
                    { "Eventdate", when }, { "Nodeslogid", short.TryParse(Q(c, "nodeslogid"), out short n) ? n : (short?)null },
                    { "BadgelogHexId", null }, { "Subjectslogid", id }, { "SubjectslogName1", u["Name1"] }, { "SubjectslogName2", u["Name2"] },
                    { "LastContractName1", details.Count > 0 ? details.Last().Doc["Name1"] : null },
                    { "LastContractStopDate", details.Count > 0 ? details.Last().Stop : null },
                    { "CertificateStopDate", certificate }, { "UnpayedAmount", unpaid }, { "RemainingAccessCount", remaining },
                    { "AccessResultOntologiesid", granted ? 2701 : 2702 },
                };
                s.List("accessEvents").Add(access);
                return Json(access);
            });

            // ---------------- 2.6 Calendar / Courseslog / lessons ----------------
            // Calendar entries ("calendar") are the subject's appointments and course
            // subscriptions; courses ("courses") are a weekly timetable whose sessions are made
            // for the days asked.
            api.MapGet("/Calendar/Filter", (HttpContext c) =>
            {
                string id = Q(c, "subjectslogid");
                DateTime? from = QDate(c, "startDate"), to = QDate(c, "stopDate");
                return Json(Array(s.Where("calendar", e => Same(e["Subjectslogid"], id) || Same(e["ScheduledOperatorsCode"], id))
                    .Where(e => InRange(EntryStart(e), from, to))));
            });

            api.MapPut("/Calendar", async (HttpContext c) =>
            {
                if (!(await Body(c.Request) is JObject e)) return Results.BadRequest();
                if (Str(e["Documentslogid"]) == null || Guid.Parse(Str(e["Documentslogid"])) == Guid.Empty) e["Documentslogid"] = Guid.NewGuid();
                // The lessons of one package share its document; their progressive tells them apart.
                string[] keys = e.Value<int?>("LessonslogProgressive") > 0 ? new[] { "Documentslogid", "DocumentslogProgressive", "LessonslogProgressive" } : new[] { "Documentslogid", "DocumentslogProgressive" };
                return Json(CalendarResult(s.Upsert("calendar", e, false, keys)));
            });

            api.MapPost("/Calendar", async (HttpContext c) =>
            {
                // An operator books the next free lesson of the client's package at the time sent.
                if (!(await Body(c.Request) is JObject e)) return Results.BadRequest();
                JObject package = s.Where("lessons", l => Same(l["Documentslogid"], Str(e["Documentslogid"])) && Same(l["Progressive"], Str(e["DocumentslogProgressive"]))).FirstOrDefault();
                DateTime? start = Store.Date(e["ScheduledStartDate"]);
                if (package == null || !Same(package["Subjectslogid"], Str(e["Subjectslogid"]))) return Json(CalendarError("The package is not the client's."));
                if (start == null) return Json(CalendarError("No start date."));
                int progressive = ((JArray)WithSchedules(s, package)["Schedules"]).OfType<JObject>()
                    .Where(r => r["RequestedDate"].Type == JTokenType.Null && r["ScheduledDate"].Type == JTokenType.Null && r["ExecutionDate"].Type == JTokenType.Null)
                    .Select(r => r.Value<int>("Progressive")).FirstOrDefault();
                if (progressive == 0) return Json(CalendarError("No lessons left in the package."));
                JObject client = s.Subject(Str(e["Subjectslogid"])), requested = s.Subject(Str(e["RequestedOperatorsCode"])), scheduled = s.Subject(Str(e["ScheduledOperatorsCode"]));
                e["Ontologiesid"] = package["Objectlogid"];
                e["ProductsName1"] = package["ObjectsName1"];
                e["LessonslogProgressive"] = progressive;
                e["LessonslogCount"] = package["LessonsCount"];
                e["SubjectslogName1"] = client?["Name1"];
                e["SubjectslogName2"] = client?["Name2"];
                e["ScheduledStopDate"] = Store.Date(e["ScheduledStopDate"]) ?? start.Value.AddHours(1);
                if (Store.Date(e["RequestedStartDate"]) != null) e["RequestedStopDate"] = Store.Date(e["RequestedStopDate"]) ?? Store.Date(e["RequestedStartDate"]).Value.AddHours(1);
                e["RequestedOperatorsName1"] = requested?["Name1"];
                e["RequestedOperatorsName2"] = requested?["Name2"];
                e["ScheduledOperatorsName1"] = scheduled?["Name1"];
                e["ScheduledOperatorsName2"] = scheduled?["Name2"];
                Console.WriteLine("  lesson " + progressive + " of " + Str(package["ObjectsName1"]) + " booked for " + Store.FullName(client) + " at " + start.Value.ToString("s"));
                return Json(CalendarResult(s.Upsert("calendar", e, false, "Documentslogid", "DocumentslogProgressive", "LessonslogProgressive")));
            });

            api.MapGet("/Calendar/Executed", (HttpContext c) =>
            {
                // Of a package's lessons, the one that starts at the scheduled time sent.
                JObject e = s.Where("calendar", x => Same(x["Documentslogid"], Q(c, "documentslogid")) && Same(x["DocumentslogProgressive"], Q(c, "documentslogProgressive")))
                    .FirstOrDefault(x => EntryStart(x) == QDate(c, "scheduledLessonDateTime"));
                if (e == null) return Json(CalendarError("Schedule not found."));
                DateTime executed = QDate(c, "executedLessonDateTime") ?? DateTime.UtcNow;
                e["ExecutionStartDate"] = executed;
                e["ExecutionStopDate"] = executed + ((Store.Date(e["ScheduledStopDate"]) - Store.Date(e["ScheduledStartDate"])) ?? TimeSpan.FromHours(1));
                JObject op = s.Subject(Q(c, "operatorId"));
                e["ExecutionOperatorsCode"] = Q(c, "operatorId");
                e["ExecutionOperatorsName1"] = op?["Name1"];
                e["ExecutionOperatorsName2"] = op?["Name2"];
                return Json(CalendarResult(e));
            });

            api.MapGet("/CourseslogScheduleScheduler/Filter", (HttpContext c) =>
                Json(Array(Sessions(s, QDate(c, "startDate") ?? DateTime.Today, QDate(c, "stopDate") ?? DateTime.Today.AddDays(1)))));

            api.MapGet("/Courseslog/Subscribed/{g}/{p}", (HttpContext c, string g, string p) =>
                Bool(Subscription(s, g, p, Q(c, "subjectslogid"), QDate(c, "startDate")) != null));

            api.MapGet("/Courseslog/Subscribe/{g}/{p}", (HttpContext c, string g, string p) =>
            {
                DateTime? start = QDate(c, "startDate");
                string id = Q(c, "subjectslogid");
                JObject session = start == null ? null : Sessions(s, start.Value.Date, start.Value.Date.AddDays(1).AddSeconds(-1))
                    .FirstOrDefault(x => Same(x["Documentslogid"], g) && Same(x["DocumentslogProgressive"], p) && Store.Date(x["ScheduledStartDate"]) == start);
                JObject u = s.Subject(id);
                if (u == null) return Json(ApiResult(false, "Unknown user."));
                if (session == null) return Json(ApiResult(false, "Course session not found."));
                if (Subscription(s, g, p, id, start) != null) return Json(ApiResult(false, "Already subscribed."));
                if (session.Value<long>("CoursesParticipantCount") >= session.Value<long>("CoursesParticipantMax")) return Json(ApiResult(false, "The course is full."));
                var entry = (JObject)session.DeepClone();
                entry["CourseDocumentslogid"] = session["Documentslogid"];
                entry["CourseProgressive"] = session["DocumentslogProgressive"];
                entry["Documentslogid"] = Guid.NewGuid();
                entry["DocumentslogProgressive"] = 1;
                entry["Subjectslogid"] = id;
                entry["SubjectslogName1"] = u["Name1"];
                entry["SubjectslogName2"] = u["Name2"];
                s.List("calendar").Add(entry);
                return Json(ApiResult(true));
            });

            api.MapGet("/Courseslog/UnsubscribeFreeCourse/{g}/{p}", (string g, string p) =>
            {
                JObject e = s.Where("calendar", x => Same(x["Documentslogid"], g) && Same(x["DocumentslogProgressive"], p) && x["CourseDocumentslogid"] != null).FirstOrDefault();
                if (e == null) return Results.NotFound();
                e.Remove();
                return Ok();
            });

            api.MapGet("/Courseslog/Unsubscribe/{g}/{p}", (HttpContext c, string g, string p) =>
            {
                JObject e = Subscription(s, g, p, Q(c, "subjectslogid"), QDate(c, "stopdate"));
                if (e == null) return Results.NotFound();
                e.Remove();
                return Ok();
            });

            api.MapGet("/Lessonslog/BySubjectslog", (HttpContext c) =>
                Json(Array(s.Where("lessons", l => Same(l["Subjectslogid"], Q(c, "subjectslogid"))).Select(l => WithSchedules(s, l))
                    .Where(l => !string.Equals(Q(c, "filterAvailable"), "true", StringComparison.OrdinalIgnoreCase) || l.Value<int>("LessonsToDoCount") > 0))));

            // ---------------- 2.8 Reference data ----------------
            api.MapGet("/Countrieslog", () => Json(s.List("countries")));

            api.MapGet("/Siteslog/Find", (HttpContext c) =>
            {
                string term = Q(c, "term");
                return Json(Array(s.Where("sites", x => (Str(x["Name1"]) ?? "").StartsWith(term, StringComparison.OrdinalIgnoreCase)).Take(20)));
            });

            api.MapGet("/Siteslog/{code}", (string code) => Json(s.Find("sites", "AtCode", code)));

            // The seed's places within radius metres of the position, nearest first, with their distance in metres.
            api.MapGet("/PlacesLog/Nearby", (HttpContext c) =>
            {
                double lat = double.Parse(Q(c, "latitude"), CultureInfo.InvariantCulture), lon = double.Parse(Q(c, "longitude"), CultureInfo.InvariantCulture);
                double radius = double.Parse(Q(c, "radius"), CultureInfo.InvariantCulture);
                string search = Q(c, "search");
                return Json(Array(s.List("places").OfType<JObject>()
                    .Where(p => string.IsNullOrEmpty(search) || new[] { "Name1", "Name2", "Notes1", "FormattedAddress" }
                        .Any(k => (Str(p[k]) ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0))
                    .Select(p => { var r = (JObject)p.DeepClone(); r["Distance"] = Math.Round(Meters(lat, lon, p.Value<double>("Latitude"), p.Value<double>("Longitude"))); return r; })
                    .Where(p => p.Value<double>("Distance") <= radius)
                    .OrderBy(p => p.Value<double>("Distance"))));
            });

            api.MapGet("/Affiliationslog/BySubjectslog", (HttpContext c) =>
            {
                string id = Str(s.SubjectById2(Q(c, "subjectslogid2"))?["Id"]);
                return Json(Array(s.Where("affiliations", a => Same(a["Subjectslogid"], id))));
            });

            api.MapGet("/Companieslog/survey", () => Json(s.List("survey")));

            // ---------------- 2.9 Devices ----------------
            api.MapGet("/Devices/{id}", (string id) => Json(s.Find("devices", "Id", id)));

            api.MapGet("/DevicesLog/Multiple", (HttpContext c) =>
                Json(Array(Since(s.Where("devicesLogs", d => Same(d["CurrentSubjectslogId2"], Q(c, "subjectsLogId2"))), QDate(c, "lastSync")))));

            api.MapPost("/DevicesLog/Multiple", async (HttpContext c) =>
            {
                foreach (JObject d in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                    s.Upsert("devicesLogs", d, true, "Id");
                return Ok();
            });

            api.MapPost("/DevicesLogDevicesActions/Multiple", async (HttpContext c) =>
            {
                foreach (JObject a in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                    s.Upsert("devicesLogDevicesActions", a, false, "DeviceLogId", "TimeStampId", "DevicesActionsId");
                return Ok();
            });

            api.MapPost("/DeviceTestReportlog/CreateTestReport", async (HttpContext c) =>
            {
                s.List("deviceTestReports").Add(await Body(c.Request) ?? new JObject());
                return Json(ApiResult(true));
            });

            // ---------------- 2.10 Measures, limits, schedules, workouts ----------------
            api.MapGet("/MeasuresLimits/Multiple", (HttpContext c) =>
                Json(Array(s.Where("measuresLimits", l => Same(l["SubjectslogId2"], Q(c, "subjectslogId2"))))));

            api.MapPost("/MeasuresLimits/Multiple", async (HttpContext c) =>
            {
                foreach (JObject l in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                    s.Upsert("measuresLimits", l, true, "SubjectslogId2", "WorkoutsId", "MeasuresId");
                await Notify(c, s, Q(c, "notificationSource"), "MeasuresLimitsUpdated");
                return Ok();
            });

            api.MapGet("/TaskSchedules/Multiple", (HttpContext c) =>
            {
                int type = System.Array.IndexOf(s.TaskTypes, Q(c, "type"));
                return Json(Array(s.Where("taskSchedules", t => Same(t["Subjectslogid2"], Q(c, "subjectslogid2"))
                    && (type < 0 || Same(t["Type"], type.ToString())))));
            });

            api.MapPost("/TaskSchedules/Multiple", async (HttpContext c) =>
            {
                var types = new HashSet<string>();
                foreach (JObject t in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                {
                    s.Upsert("taskSchedules", t, true, "Id");
                    int type = t.Value<int>("Type");
                    if (type >= 0 && type < s.TaskTypes.Length) types.Add(s.TaskTypes[type]);
                }
                if (types.Contains("Warning")) await Notify(c, s, Q(c, "notificationSource"), "WarningUpdated");
                if (types.Contains("Measure")) await Notify(c, s, Q(c, "notificationSource"), "MeasuresSchedulesUpdated");
                return Ok();
            });

            api.MapGet("/WorkoutsLogs/Multiple", (HttpContext c) =>
                Json(Array(Since(s.Where("workoutsLogs", w => Same(w["SubjectslogId2"], Q(c, "subjectsLogId2"))), QDate(c, "lastSync")))));

            api.MapPost("/WorkoutsLogs/Multiple", async (HttpContext c) =>
            {
                foreach (JObject w in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                    s.Upsert("workoutsLogs", w, true, "Id");
                return Ok();
            });

            // MeasuresLog (class missing in the app): same shape as WorkoutsLogs/Multiple.
            api.MapGet("/MeasuresLog/Multiple", (HttpContext c) =>
                Json(Array(s.Where("measuresLogs", m => Same(m["SubjectslogId2"], Q(c, "subjectsLogId2")))
                    .Where(m => QDate(c, "lastSync") == null || (Store.Date(m["Updatedate"]) ?? Store.Date(m["TimeStampId"])) > QDate(c, "lastSync")))));

            api.MapPost("/MeasuresLog/Multiple", async (HttpContext c) =>
            {
                foreach (JObject m in (await Body(c.Request) as JArray ?? new JArray()).OfType<JObject>())
                {
                    if (m["Id"] != null) s.Upsert("measuresLogs", m, true, "Id");
                    else s.Upsert("measuresLogs", m, true, "SubjectslogId2", "MeasuresId", "TimeStampId", "DevicesId");
                }
                return Ok();
            });

            api.MapGet("/MeasuresLog/ByMeasureDate", (HttpContext c) =>
                Json(Array(s.Where("measuresLogs", m => Same(m["SubjectslogId2"], Q(c, "subjectslogId2")) && Same(m["MeasuresId"], Q(c, "measuresId")))
                    .Where(m => Store.Date(m["TimeStampId"]) >= QDate(c, "startTime") && Store.Date(m["TimeStampId"]) <= QDate(c, "endTime"))
                    .OrderBy(m => Store.Date(m["TimeStampId"])))));

            api.MapGet("/MeasuresLog/MaxMinData", (HttpContext c) =>
            {
                DateTime? from = QDate(c, "startTime"), to = QDate(c, "endTime");
                var result = new JObject();
                var rows = s.Where("measuresLogs", m => Same(m["SubjectslogId2"], Q(c, "subjectslogId2")))
                    .Where(m => (from == null || Store.Date(m["TimeStampId"]) >= from) && (to == null || Store.Date(m["TimeStampId"]) <= to));
                foreach (var g in rows.GroupBy(m => Str(m["MeasuresId"])))
                {
                    List<JObject> all = g.OrderBy(m => Store.Date(m["TimeStampId"])).ToList();
                    List<JObject> two = all.Where(m => m["Value2"] != null && m["Value2"].Type != JTokenType.Null).ToList();
                    JObject last = all.Last();
                    result[g.Key] = new JObject
                    {
                        { "Source", last["Source"] ?? 0 },
                        { "WorkoutsId", last["WorkoutsId"] ?? 0 },
                        { "Value1", last["Value1"] },
                        { "Value2", last["Value2"] },
                        { "OverRangeValue1", all.Any(m => m.Value<bool?>("OverRange") == true) },
                        { "OverRangeValue2", two.Any(m => m.Value<bool?>("OverRange") == true) },
                        { "OverRange", all.Any(m => m.Value<bool?>("OverRange") == true) },
                        { "Timestamp", last["TimeStampId"] },
                        { "MinMeasure1", all.OrderBy(m => m.Value<double?>("Value1")).First() },
                        { "MaxMeasure1", all.OrderBy(m => m.Value<double?>("Value1")).Last() },
                        { "MinMeasure2", two.OrderBy(m => m.Value<double?>("Value2")).FirstOrDefault() },
                        { "MaxMeasure2", two.OrderBy(m => m.Value<double?>("Value2")).LastOrDefault() },
                        { "LastOverRangeMeasure1", all.LastOrDefault(m => m.Value<bool?>("OverRange") == true) },
                        { "LastOverRangeMeasure2", two.LastOrDefault(m => m.Value<bool?>("OverRange") == true) },
                    };
                }
                return Json(result);
            });
        }

        static JObject CalendarResult(JObject e) => new JObject { { "Success", true }, { "Message", null }, { "CalendarScheduler", e } };

        static JObject CalendarError(string message) => new JObject { { "Success", false }, { "Message", message }, { "CalendarScheduler", null } };

        static DateTime? EntryStart(JObject e) =>
            Store.Date(e["ExecutionStartDate"]) ?? Store.Date(e["ScheduledStartDate"]) ?? Store.Date(e["RequestedStartDate"]);

        static bool InRange(DateTime? d, DateTime? from, DateTime? to) =>
            d != null && (from == null || d >= from) && (to == null || d <= to);

        /// <summary>The sessions of the weekly timetable "courses" between from and to, with their subscriber count.</summary>
        static List<JObject> Sessions(Store s, DateTime from, DateTime to)
        {
            var result = new List<JObject>();
            for (DateTime day = from.Date; day <= to; day = day.AddDays(1))
                foreach (JObject course in s.List("courses").OfType<JObject>())
                {
                    if (!(course["Weekdays"] as JArray ?? new JArray()).Any(w => w.Value<int>() == (int)day.DayOfWeek)) continue;
                    DateTime start = day + TimeSpan.Parse(Str(course["Time"]));
                    if (start < from || start > to) continue;
                    var session = (JObject)course.DeepClone();
                    session.Remove("Weekdays"); session.Remove("Time"); session.Remove("Minutes");
                    session["ScheduledStartDate"] = start;
                    session["ScheduledStopDate"] = start.AddMinutes(course.Value<int>("Minutes"));
                    session["CoursesParticipantCount"] = s.Where("calendar", e => Same(e["CourseDocumentslogid"], Str(course["Documentslogid"]))
                        && Same(e["CourseProgressive"], Str(course["DocumentslogProgressive"])) && Store.Date(e["ScheduledStartDate"]) == start).Count();
                    result.Add(session);
                }
            return result;
        }

        /// <summary>
        /// A lesson package with one schedule row per lesson (the package's calendar entry of that
        /// progressive, or an empty row while unbooked) and its booked and still-to-book counts.
        /// </summary>
        static JObject WithSchedules(Store s, JObject package)
        {
            var copy = (JObject)package.DeepClone();
            var rows = new JArray();
            int booked = 0;
            for (int p = 1; p <= package.Value<int>("LessonsCount"); p++)
            {
                JObject e = s.Where("calendar", x => Same(x["Documentslogid"], Str(package["Documentslogid"])) && Same(x["DocumentslogProgressive"], Str(package["Progressive"]))
                    && Same(x["LessonslogProgressive"], p.ToString()) && EntryStart(x) != null).FirstOrDefault();
                if (e != null) booked++;
                rows.Add(new JObject
                {
                    { "Progressive", p },
                    { "RequestedDate", e?["RequestedStartDate"] }, { "RequestedOperatorsName1", e?["RequestedOperatorsName1"] }, { "RequestedOperatorsName2", e?["RequestedOperatorsName2"] },
                    { "ScheduledDate", e?["ScheduledStartDate"] }, { "ScheduledOperatorsName1", e?["ScheduledOperatorsName1"] }, { "ScheduledOperatorsName2", e?["ScheduledOperatorsName2"] },
                    { "ExecutionDate", e?["ExecutionStartDate"] }, { "ExecutionOperatorsName1", e?["ExecutionOperatorsName1"] }, { "ExecutionOperatorsName2", e?["ExecutionOperatorsName2"] },
                });
            }
            copy["Schedules"] = rows;
            copy["LessonsScheduledCount"] = booked;
            copy["LessonsToDoCount"] = rows.Count - booked;
            return copy;
        }

        /// <summary>The subject's calendar entry for that course session (start null: any session).</summary>
        static JObject Subscription(Store s, string g, string p, string subject, DateTime? start) =>
            s.Where("calendar", e => Same(e["CourseDocumentslogid"], g) && Same(e["CourseProgressive"], p) && Same(e["Subjectslogid"], subject)
                && (start == null || Store.Date(e["ScheduledStartDate"]) == start)).FirstOrDefault();

        /// <summary>A subject as shown to another user (their doctor): no password.</summary>
        static JObject WithoutPassword(JObject u)
        {
            var copy = (JObject)u.DeepClone();
            (copy["Loginpayload"] as JObject)?.Remove("Password");
            return copy;
        }

        static JArray Autocomplete(IEnumerable<JObject> subjects, string text) =>
            new JArray(subjects.Where(u => string.IsNullOrEmpty(text)
                    || (Str(u["Id"]) + " " + Store.FullName(u)).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(20).Select(u => new JObject { { "Id", u["Id"] }, { "Name1", u["Name1"] }, { "Name2", u["Name2"] } }));

        /// <summary>A one-page PDF (Helvetica 10) of the lines, long lines wrapped.</summary>
        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new System.Text.StringBuilder("BT /F1 10 Tf 50 800 Td 14 TL\n");
            foreach (string line in lines)
                for (string rest = line; ; rest = rest.Substring(95))
                {
                    text.Append("(" + (rest.Length > 95 ? rest.Substring(0, 95) : rest).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n");
                    if (rest.Length <= 95) break;
                }
            text.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
            };
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return System.Text.Encoding.Latin1.GetBytes(pdf.ToString());
        }

        /// <summary>The great-circle distance in metres between two positions (haversine, mean Earth radius).</summary>
        internal static double Meters(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLon = (lon2 - lon1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * 6371008.8 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        static IResult FileOr404(Store s, string key) =>
            s.Files.TryGetValue(key, out byte[] b) ? Results.File(b, "application/octet-stream", Path.GetFileName(key)) : Results.NotFound();

        static async Task<byte[]> Bytes(IFormFile f)
        {
            var ms = new MemoryStream();
            await f.CopyToAsync(ms);
            return ms.ToArray();
        }
    }
}
