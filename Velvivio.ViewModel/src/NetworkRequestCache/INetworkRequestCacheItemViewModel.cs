/*
 * Declares a read-only view of one cached request, exposing every field, the creation date
 * included, as a string.
 */
using Velvivio.Model.HttpRequest.Base;
using System;

namespace Velvivio.ViewModel.NetworkRequestCache
{
    public interface INetworkRequestCacheItemViewModel
    {
        string Type { get; }
        string RequestUrl { get; }
        string Content { get; }
        string CreationDate { get; }
    }
}
