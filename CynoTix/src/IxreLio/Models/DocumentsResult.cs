/*
 * Extends ApiResult with a Documentslogid returned by the server.
 */
using System;

namespace IxreLio.Models
{
    public class DocumentsResult : ApiResult
    {
        public Guid Documentslogid { get; set; }

        public DocumentsResult() { }
    }
}
