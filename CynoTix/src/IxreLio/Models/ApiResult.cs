namespace IxreLio.Models
{
    /// <summary>
    /// Base of every server response: success flag plus a message for the user.
    /// </summary>
    public class ApiResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }

        public ApiResult() { }
    }

    /// <summary>
    /// A server response that also carries the created or requested object in Data.
    /// </summary>
    public class ApiResult<T> : ApiResult
    {
        public T Data { get; set; }
    }
}
