/*
 * Passes new attachment content as a Stream from the sender to one waiting callback, registered
 * under a static subscriber shared by all instances. Binding first clears any earlier handler, so
 * a later bind replaces one that never fired.
 */
using System;
using System.IO;
using Velvivio.Toolkit.Messaging;

namespace Velvivio.ViewModel.Messaging.Attachment
{
    /// <summary>
    /// New content is for the screen that asked for it: the handler is unbound once it has it.
    /// </summary>
    public class AttachmentMessagingService : IAttachmentMessagingService
    {
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public AttachmentMessagingService(IMessagingService messagingService) =>
            _messagingService = messagingService;

        public void BindUpdateContent(Action<object, Stream> callback)
        {
            UnbindUpdateContent();
            _messagingService.Subscribe<object, Stream>(UniqueSubscriber, "UPDATE_ATTACHMENT_CONTENT", (sender, arg) =>
            {
                // Unbinding before the callback lets a callback that binds again keep its new
                // handler; unbinding afterwards would remove it.
                UnbindUpdateContent();
                callback?.Invoke(sender, arg);
            });
        }

        public void OnUpdateContent(object sender, Stream content) =>
            _messagingService.Send(sender, "UPDATE_ATTACHMENT_CONTENT", content);

        private void UnbindUpdateContent() =>
            _messagingService.Unsubscribe<object, Stream>(UniqueSubscriber, "UPDATE_ATTACHMENT_CONTENT");
    }
}
