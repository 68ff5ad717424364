namespace Velvivio.Model.HttpRequest.Base
{
    /// <summary>
    /// Zero is Unknown; PostCompressed is its own verb type. Create, Update and Upload name what a
    /// command does, because the offline queue's dependency rules test them; they are sent as POST,
    /// PUT and compressed POST (see HttpRequestExtension).
    /// </summary>
    public enum RequestTypeEnum
    {
        Unknown = 0,
        Post = 1,
        PostCompressed = 2, 
        Patch = 3,
        Delete = 4,
        Put = 5,
        Create = 6,
        Update = 7,
        Upload = 8
    }
}
