namespace Velvivio.Model.HttpRequest.Base
{
    /// <summary>
    /// Zero is Unknown; PostCompressed is its own verb type.
    /// </summary>
    public enum RequestTypeEnum
    {
        Unknown = 0,
        Post = 1,
        PostCompressed = 2, 
        Patch = 3,
        Delete = 4,
        Put = 5
    }
}
