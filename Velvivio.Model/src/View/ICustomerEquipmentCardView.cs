/*
 * An equipment card view or popup set up from a customer id and equipment info. The editing and
 * popup flags are nullable and default to null, so leaving them out differs from passing false.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.View.Popup;

namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentCardView : IView, IPopup
    {
        CustomInitialization Initialization(Guid customerId,
                                           ICustomerEquipmentInfo customerEquipmentInfo,
                                           bool? isEditing = null,
                                           bool? showAsPopup = null);
    }
}
