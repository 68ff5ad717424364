/*
 * A view or popup set up synchronously with a file path, a name, the equipment's existing
 * attachments and a popup flag.
 */
using System.Collections.Generic;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.View.Popup;

namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentAttachmentValidationView : IView, IPopup
    {
        void Initialize(string path,
                        string name,
                        IList<ICustomerEquipmentAttachmentInfo> attachments,
                        bool showAsPopup);
    }
}
