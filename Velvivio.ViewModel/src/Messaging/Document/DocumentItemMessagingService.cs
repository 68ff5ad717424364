/*
 * Carries document item-type add, select and change messages between view models through the
 * messaging service. Every binding uses one static subscriber object shared by all instances of
 * this class, so a later Bind from any instance replaces the earlier handler for that key instead
 * of adding one. The add handler is one-shot and removes itself on the first message. The select
 * and change handlers stay until they are bound again.
 */
using System;
using Velvivio.Model.Document;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.Messaging.Document
{
    public class DocumentItemMessagingService : IDocumentItemMessagingService
    {
        /// <summary>
        /// Because this field is static, every instance uses the same identity, and an Unbind call
        /// made by one instance also removes a handler bound by another.
        /// </summary>
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public DocumentItemMessagingService(IMessagingService messagingService) => 
            _messagingService = messagingService;

        public void BindAddItemType(Action<IViewModel, IDocumentItem> callback)
        {
            UnbindItemTypeAdded();
            _messagingService.Subscribe<IViewModel, IDocumentItem>(UniqueSubscriber, "DOCUMENT_ADD_ITEM_TYPE", (sender, arg) =>
            {
                // Unbinding before the callback runs makes the handler fire only once, and it lets
                // the callback call BindAddItemType again without its new handler being removed
                // afterwards.
                UnbindItemTypeAdded();
                callback?.Invoke(sender, arg);
            });
        }

        public void BindSelectItemType(Action<IViewModel, IDocumentItem> callback)
        {
            UnbindItemTypeSelected();
            _messagingService.Subscribe<IViewModel, IDocumentItem>(UniqueSubscriber, "DOCUMENT_SELECT_ITEM_TYPE", (sender, arg) =>
            {
                // Unlike the add handler, this one stays subscribed and fires for every select
                // message until the next bind.
                callback?.Invoke(sender, arg);
            });
        }

        public void BindChangeItemType(Action<IViewModel, IDocumentItem> callback)
        {
            UnbindItemTypeChanged();
            _messagingService.Subscribe<IViewModel, IDocumentItem>(UniqueSubscriber, "DOCUMENT_CHANGE_ITEM_TYPE", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        public void OnAddItemType(IViewModel sender, IDocumentItem item) => 
            _messagingService.Send(sender, "DOCUMENT_ADD_ITEM_TYPE", item);

        public void OnSelectItemType(IViewModel sender, IDocumentItem item) =>
            _messagingService.Send(sender, "DOCUMENT_SELECT_ITEM_TYPE", item);

        public void OnChangeItemType(IViewModel sender, IDocumentItem item) =>
            _messagingService.Send(sender, "DOCUMENT_CHANGE_ITEM_TYPE", item);

        private void UnbindItemTypeAdded() =>
            _messagingService.Unsubscribe<IViewModel, IDocumentItem>(UniqueSubscriber, "DOCUMENT_ADD_ITEM_TYPE");

        private void UnbindItemTypeSelected() =>
            _messagingService.Unsubscribe<IViewModel, IDocumentItem>(UniqueSubscriber, "DOCUMENT_SELECT_ITEM_TYPE");

        private void UnbindItemTypeChanged() =>
            _messagingService.Unsubscribe<IViewModel, IDocumentItem>(UniqueSubscriber, "DOCUMENT_CHANGE_ITEM_TYPE");
    }
}
