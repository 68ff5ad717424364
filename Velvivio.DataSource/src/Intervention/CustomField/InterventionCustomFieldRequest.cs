/*
 * Sends one custom-field value of an intervention to the server as a PATCH command: the value is
 * wrapped in a ValueJson body, the field's internal name serves as both a URL path segment and an
 * identifier for the request factory, and only a Success result from the inherited TryExecute
 * counts as true.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Json;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Intervention.CustomField
{
    public class InterventionCustomFieldRequest : RequestBase, IInterventionCustomFieldRequest
    {
        public InterventionCustomFieldRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, 
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, 
            IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : 
            base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, 
                userMessageManager, applicationMessagingService)
        {
        }
        
        public async Task<bool> Update(Uri serverUri, IInterventionCustomField customField)
        {
            var json = new ValueJson { Value = customField.Value };
            // The field is addressed by InternalName rather than by an id, so two fields on one
            // intervention reach separate URLs only if their internal names differ.
            var apiUrl = $"command/v1/intervention/{customField.InterventionId}/custom-field/{customField.InternalName}";
            var request = HttpRequestFactory.CreateInterventionCustomField(RequestTypeEnum.Patch, serverUri, apiUrl,
                json.ToJson(), customField.InternalName, customField.InterventionId);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            // Any RequestResultEnum other than Success gives false, so the caller cannot tell the
            // failure kinds apart.
            return resultRequest == RequestResultEnum.Success;
        }
    }
}
