namespace Velvivio.DataSource
{
    /// <summary>
    /// API version segments of the request paths.
    /// </summary>
    public interface IRequestVersion
    {
        const string V1 = "v1";

        const string V6 = "v6";
    }
}
