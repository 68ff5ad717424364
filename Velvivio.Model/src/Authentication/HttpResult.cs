using Newtonsoft.Json;

namespace Velvivio.Model.Authentication
{
    /// <summary>
    /// The server's envelope around every JSON reply. Status carries the error code on failure.
    /// </summary>
    public class HttpResult
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }
    }

    /// <summary>
    /// The envelope with its payload.
    /// </summary>
    public class HttpResult<T> : HttpResult
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
