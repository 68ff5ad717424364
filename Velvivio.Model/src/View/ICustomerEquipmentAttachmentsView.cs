/*
 * Lists an equipment's attachments; it is set up asynchronously from customer and equipment ids,
 * optionally as a popup.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.View.Popup;

namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentAttachmentsView : IView, IPopup
    {
        Task Initialize(Guid customerId,
                        Guid equipmentId,
                        bool showAsPopup);
    }
}
