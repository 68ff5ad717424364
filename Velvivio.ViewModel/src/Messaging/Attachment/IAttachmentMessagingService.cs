/*
 * Attachment content messages: BindUpdateContent registers a callback that receives a sender and a
 * Stream, and OnUpdateContent passes a sender and a stream. Binding takes no subscriber object.
 */
using System;
using System.IO;
using Velvivio.Model.Catalog;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Document;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.InterventionReport.Attachment;

namespace Velvivio.ViewModel.Messaging.Attachment
{
    public interface IAttachmentMessagingService
    {
        void BindUpdateContent(Action<object, Stream> callback);

        void OnUpdateContent(object sender, Stream content);
    }
}
