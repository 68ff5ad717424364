/*
 * Turns one queued HTTP request into read-only strings for a list row. They are computed once in
 * the constructor and are not refreshed afterwards.
 */
using System;
using System.Globalization;
using Velvivio.Model.HttpRequest.Base;

namespace Velvivio.ViewModel.NetworkRequestCache
{
    /// <summary>
    /// One queued request, its fields read once and kept as display strings.
    /// </summary>
    public class NetworkRequestCacheItemViewModel : INetworkRequestCacheItemViewModel
    {
        public NetworkRequestCacheItemViewModel(IHttpRequest request)
        {
            Type = request.Type.ToString();
            RequestUrl = request.RequestUrl;
            Content = request.Content;
            // CreationTicks is read as DateTime ticks and formatted with the "G" pattern (short
            // date, long time) of the current culture.
            CreationDate = new DateTime(request.CreationTicks).ToString("G", CultureInfo.CurrentCulture);
        }

        public string Type { get; }
        public string RequestUrl { get; }
        public string Content { get; }
        public string CreationDate { get; }
    }
}
