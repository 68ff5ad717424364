/*
 * Declares add, select and change pairs for document items. Every sender is the general IViewModel
 * and every payload an IDocumentItem, so one callback shape fits all three Bind methods.
 */
using Velvivio.Model.Document;
using Velvivio.Toolkit.ViewModel;
using System;

namespace Velvivio.ViewModel.Messaging.Document
{
    public interface IDocumentItemMessagingService
    {
        void BindAddItemType(Action<IViewModel, IDocumentItem> callback);
        void BindSelectItemType(Action<IViewModel, IDocumentItem> callback);
        void BindChangeItemType(Action<IViewModel, IDocumentItem> callback);

        void OnAddItemType(IViewModel sender, IDocumentItem item);
        void OnSelectItemType(IViewModel sender, IDocumentItem item);
        void OnChangeItemType(IViewModel sender, IDocumentItem item);
    }
}
