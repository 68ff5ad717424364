/*
 * Passes customer equipment events between screens: created, updated and deleted equipment, and
 * the creation or selection of a mark, type or category. Each On method sends under a fixed string
 * key, and its paired Bind method subscribes under the same key through the Bind helper. All
 * subscriptions use one static subscriber object, so every instance of the service binds under the
 * same identity. Each bind removes that identity's earlier handler for the key.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Customer.Equipment;

namespace Velvivio.ViewModel.Messaging.Customer.Equipment
{
    /// <summary>
    /// One handler per event for the whole app; the latest bind wins and stays bound.
    /// </summary>
    public class CustomerEquipmentMessagingService : ICustomerEquipmentMessagingService
    {
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public CustomerEquipmentMessagingService(IMessagingService messagingService) =>
            _messagingService = messagingService;

        /// <summary>
        /// Equipment creation is the only event with an untyped sender. BindEquipmentCreated also
        /// takes object as its sender type, so the pair matches.
        /// </summary>
        public void OnEquipmentCreated(object sender, ICustomerEquipmentInfo info) => _messagingService.Send(sender, "CREATE_EQUIPMENT", info);
        public void OnEquipmentUpdated(ICustomerEquipmentCardViewModel sender, ICustomerEquipmentInfo info) => _messagingService.Send(sender, "UPDATE_EQUIPMENT", info);
        public void OnEquipmentDeleted(ICustomerEquipmentInfoViewModel sender, ICustomerEquipmentInfo info) => _messagingService.Send(sender, "DELETE_EQUIPMENT", info);

        public void OnEquipmentMarkCreated(ICustomerEquipmentMarkViewModel sender, ICustomerEquipmentMarkInfo mark) => _messagingService.Send(sender, "CREATE_EQUIPMENT_MARK", mark);
        public void OnEquipmentTypeCreated(ICustomerEquipmentTypeViewModel sender, ICustomerEquipmentTypeInfo type) => _messagingService.Send(sender, "CREATE_EQUIPMENT_TYPE", type);
        public void OnEquipmentCategoryCreated(ICustomerEquipmentCategoryViewModel sender, ICustomerEquipmentCategoryInfo type) => _messagingService.Send(sender, "CREATE_EQUIPMENT_CATEGORY", type);

        /// <summary>
        /// Selection keys differ from creation keys, so picking an existing mark, type or category
        /// and creating one reach different handlers.
        /// </summary>
        public void OnEquipmentMarkSelected(ICustomerEquipmentMarkViewModel sender, ICustomerEquipmentMarkInfo mark) => _messagingService.Send(sender, "SELECT_EQUIPMENT_MARK", mark);
        public void OnEquipmentTypeSelected(ICustomerEquipmentTypeViewModel sender, ICustomerEquipmentTypeInfo type) => _messagingService.Send(sender, "SELECT_EQUIPMENT_TYPE", type);
        public void OnEquipmentCategorySelected(ICustomerEquipmentCategoryViewModel sender, ICustomerEquipmentCategoryInfo type) => _messagingService.Send(sender, "SELECT_EQUIPMENT_CATEGORY", type);

        /// <summary>
        /// Each Bind passes the key of its On method, and the generic types are inferred from the
        /// callback. In every pair here, the callback's sender and argument types equal those of
        /// the matching On method.
        /// </summary>
        public void BindEquipmentUpdated(Action<ICustomerEquipmentCardViewModel, ICustomerEquipmentInfo> callback) => Bind("UPDATE_EQUIPMENT", callback);
        public void BindEquipmentCreated(Action<object, ICustomerEquipmentInfo> callback) => Bind("CREATE_EQUIPMENT", callback);
        public void BindEquipmentDeleted(Action<ICustomerEquipmentInfoViewModel, ICustomerEquipmentInfo> callback) => Bind("DELETE_EQUIPMENT", callback);

        public void BindEquipmentMarkCreated(Action<ICustomerEquipmentMarkViewModel, ICustomerEquipmentMarkInfo> callback) => Bind("CREATE_EQUIPMENT_MARK", callback);
        public void BindEquipmentTypeCreated(Action<ICustomerEquipmentTypeViewModel, ICustomerEquipmentTypeInfo> callback) => Bind("CREATE_EQUIPMENT_TYPE", callback);
        public void BindEquipmentCategoryCreated(Action<ICustomerEquipmentCategoryViewModel, ICustomerEquipmentCategoryInfo> callback) => Bind("CREATE_EQUIPMENT_CATEGORY", callback);

        public void BindEquipmentMarkSelected(Action<ICustomerEquipmentMarkViewModel, ICustomerEquipmentMarkInfo> callback) => Bind("SELECT_EQUIPMENT_MARK", callback);
        public void BindEquipmentTypeSelected(Action<ICustomerEquipmentTypeViewModel, ICustomerEquipmentTypeInfo> callback) => Bind("SELECT_EQUIPMENT_TYPE", callback);
        public void BindEquipmentCategorySelected(Action<ICustomerEquipmentCategoryViewModel, ICustomerEquipmentCategoryInfo> callback) => Bind("SELECT_EQUIPMENT_CATEGORY", callback);

        /// <summary>
        /// Unsubscribing first, under the same subscriber and key, makes a repeated bind replace
        /// the earlier callback instead of adding a second one.
        /// </summary>
        private void Bind<TSender, TArg>(string message, Action<TSender, TArg> callback) where TSender : class
        {
            _messagingService.Unsubscribe<TSender, TArg>(UniqueSubscriber, message);
            _messagingService.Subscribe<TSender, TArg>(UniqueSubscriber, message, (sender, arg) =>
            {
                // A null callback still subscribes; messages on that key are then received and
                // ignored.
                callback?.Invoke(sender, arg);
            });
        }
    }
}
