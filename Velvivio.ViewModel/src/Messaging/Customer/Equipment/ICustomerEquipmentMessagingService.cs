/*
 * Declares notification and registration methods for customer equipment and for its mark, type and
 * category lookups, grouped as created, updated, deleted and selected events. Each On method has a
 * Bind counterpart whose Action parameters repeat the On method's sender and payload types in the
 * same order. A callback handed to Bind therefore has the same shape as the arguments passed to
 * On.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.ViewModel.Customer.Equipment;

namespace Velvivio.ViewModel.Messaging.Customer.Equipment
{
    public interface ICustomerEquipmentMessagingService
    {
        /// <summary>
        /// The sender is typed only as object, unlike every other method in this interface, and
        /// BindEquipmentCreated's callback likewise receives an untyped sender.
        /// </summary>
        void OnEquipmentCreated(object sender, ICustomerEquipmentInfo info);
        void OnEquipmentUpdated(ICustomerEquipmentCardViewModel sender, ICustomerEquipmentInfo info);
        /// <summary>
        /// Deletion uses an info view model as sender, while update uses a card view model, so the
        /// two pairs need handlers with different sender types.
        /// </summary>
        void OnEquipmentDeleted(ICustomerEquipmentInfoViewModel sender, ICustomerEquipmentInfo info);

        void OnEquipmentMarkCreated(ICustomerEquipmentMarkViewModel sender, ICustomerEquipmentMarkInfo mark);
        void OnEquipmentTypeCreated(ICustomerEquipmentTypeViewModel sender, ICustomerEquipmentTypeInfo type);
        /// <summary>
        /// The category payload parameter is named type, as in OnEquipmentCategorySelected, but its
        /// type is a category info.
        /// </summary>
        void OnEquipmentCategoryCreated(ICustomerEquipmentCategoryViewModel sender, ICustomerEquipmentCategoryInfo type);

        void OnEquipmentMarkSelected(ICustomerEquipmentMarkViewModel sender, ICustomerEquipmentMarkInfo mark);
        void OnEquipmentTypeSelected(ICustomerEquipmentTypeViewModel sender, ICustomerEquipmentTypeInfo type);
        void OnEquipmentCategorySelected(ICustomerEquipmentCategoryViewModel sender, ICustomerEquipmentCategoryInfo type);

        void BindEquipmentUpdated(Action<ICustomerEquipmentCardViewModel, ICustomerEquipmentInfo> callback);
        void BindEquipmentCreated(Action<object, ICustomerEquipmentInfo> callback);
        void BindEquipmentDeleted(Action<ICustomerEquipmentInfoViewModel, ICustomerEquipmentInfo> callback);

        void BindEquipmentMarkCreated(Action<ICustomerEquipmentMarkViewModel, ICustomerEquipmentMarkInfo> callback);
        void BindEquipmentTypeCreated(Action<ICustomerEquipmentTypeViewModel, ICustomerEquipmentTypeInfo> callback);
        void BindEquipmentCategoryCreated(Action<ICustomerEquipmentCategoryViewModel, ICustomerEquipmentCategoryInfo> callback);

        void BindEquipmentMarkSelected(Action<ICustomerEquipmentMarkViewModel, ICustomerEquipmentMarkInfo> callback);
        void BindEquipmentTypeSelected(Action<ICustomerEquipmentTypeViewModel, ICustomerEquipmentTypeInfo> callback);
        void BindEquipmentCategorySelected(Action<ICustomerEquipmentCategoryViewModel, ICustomerEquipmentCategoryInfo> callback);
    }
}
