/*
 * Extends ApiResult with a Filename string returned by the server.
 */
namespace IxreLio.Models
{
    public class ReportResult : ApiResult
    {
        public string Filename { get; set; }

        public ReportResult() { }
    }
}
