namespace Velvivio.Model.View
{
    /// <summary>
    /// Lists the requests waiting to be sent.
    /// </summary>
    public interface INetworkRequestCacheView : IView
    {
    }
}
