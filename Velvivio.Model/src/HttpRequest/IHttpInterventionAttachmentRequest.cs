/*
 * A request naming an attachment and the intervention it belongs to.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionAttachmentRequest : IHttpRequest
    {
        Guid AttachmentId { get; }

        Guid InterventionId { get; }
    }
}
